/*
 * Marks properties, types and enum fields as shown or hidden, and reads that mark back through
 * reflection. Each of the three lookups treats a missing attribute as browsable, so only an
 * explicit false hides a member.
 */
using System;
using System.Linq;
using System.Reflection;

namespace QuestNotesCommon.Attribute
{
	public class BrowsableAttribute : System.Attribute
	{
		public bool IsBrowsable { get; set; }

		/// <summary>
		/// A bare [Browsable] with no argument hides the member, because this constructor sets
		/// false.
		/// </summary>
		public BrowsableAttribute()
		{
			this.IsBrowsable = false;
		}

		public BrowsableAttribute(bool isBrowsable)
		{
			this.IsBrowsable = isBrowsable;
		}

		public static bool GetIsBrowsable(PropertyInfo property)
		{
			BrowsableAttribute browsableAttribute = property.GetCustomAttributes(true).OfType<BrowsableAttribute>().FirstOrDefault<BrowsableAttribute>();
			return browsableAttribute == null || browsableAttribute.IsBrowsable;
		}

		public static bool GetIsBrowsable(Type value)
		{
			// Inherited attributes are not searched for types, while the property lookup passes
			// true and does include them.
			BrowsableAttribute[] array = (BrowsableAttribute[])value.GetCustomAttributes(typeof(BrowsableAttribute), false);
			return array.Count() == 0 || array[0].IsBrowsable;
		}

		public static bool GetIsBrowsable(Enum value)
		{
			Type type = value.GetType();
			string name = Enum.GetName(type, value);
			BrowsableAttribute browsableAttribute = (from p in type.GetField(name).GetCustomAttributes(typeof(BrowsableAttribute), false).OfType<BrowsableAttribute>()
			select p).FirstOrDefault<BrowsableAttribute>();
			return browsableAttribute == null || browsableAttribute.IsBrowsable;
		}
	}
}
