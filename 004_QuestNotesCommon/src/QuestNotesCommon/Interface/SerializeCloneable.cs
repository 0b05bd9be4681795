/*
 * Clones objects marked ISerializedCloneable, using ICopyable's Copy when it is available and
 * otherwise round-tripping through SerializeUtility.
 */
using System.Collections.Generic;
using System.Linq;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Extend;

namespace QuestNotesCommon.Interface
{
	/// <summary>
	/// Marker interface with no members; it only enables the Clone extensions.
	/// </summary>
	public interface ISerializedCloneable
	{
	}

	public static class SerializeClonableExtend
	{
		/// <summary>
		/// シリアライズ可能であれば単純な Clone
		/// </summary>
		public static T Clone<T>(this T source) where T : class, ISerializedCloneable
		{
			if (source is ICopyable<T>)
			{
				return ((ICopyable<T>)source).Copy();
			}

			return SerializeUtility.Deserialize<T>(SerializeUtility.Serialize(source));
		}

		public static List<T> CloneList<T>(this IEnumerable<T> source) where T : class, ISerializedCloneable
		{
			// The check uses the static type T, not each element's runtime type. OfType drops null
			// elements from the copied list.
			if (typeof(ICopyable<T>).IsAssignableFrom(typeof(T)))
			{
				return source.OfType<ICopyable<T>>().Select(p => p.Copy()).ToList();
			}

			return SerializeUtility.DeserializeList<T>(SerializeUtility.SerializeList(source));
		}
	}
}
