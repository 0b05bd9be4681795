/*
 * Combines several child targets into one result. Each child narrows its own clone of the incoming
 * result, and the children's character ids are then merged: as a union for Or, and as an
 * intersection otherwise. Locations set by children are discarded, so the merged result carries
 * only ids. The same child list also drives the rendered text and the single-selection check.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Model;

namespace QuestNotesCommon.Target
{
	[Header("複数ターゲット")]
	[Description("複数のターゲットを利用した対象を指定します。")]
	public class MultiTarget : TargetBase, ITargetSelector
	{

		public MultiTarget()
		{
			this.Targets = new List<TargetBase>();
			MultiTargetType = Target.MultiTargetType.And;
		}

		[Header("ターゲット")]
		[Description("絞込に利用するターゲットを指定します。")]
		public List<TargetBase> Targets
		{
			get;
			set;
		}

		[Header("種類")]
		[Description("ターゲットの条件を指定します。")]
		public MultiTargetType MultiTargetType
		{
			get;
			set;
		}

		/// <summary>
		/// Always reports true and ignores assignment; XmlIgnore keeps this fixed value out of
		/// serialized data.
		/// </summary>
		[XmlIgnore]
		public bool IsIncludedObject 
		{
			get
			{

				return true;
			}
			set
			{

			}
		}

		[XmlIgnore]
		public bool IsIncludedObjectKnockouted
		{
			get
			{

				return true;
			}
			set
			{

			}
		}

        public override void SetTargetCharacter(TargetResult targetResult, TargetContext context)
        {
           var tempList = new List<TargetResult>();

			foreach (var target in Targets)
			{
				// Cloning keeps the children independent, so each one sees the original ids rather
				// than what an earlier child left behind.
				var temp = targetResult.Clone();
				target.SetTargetCharacter(temp, context);

				tempList.Add(temp);
			}

            targetResult.TargetCharacterIds.Clear();
            targetResult.TargetLocation = null;

            if (this.MultiTargetType == MultiTargetType.Or)
            {

                // The union keeps the first occurrence of each id; for example, children yielding
                // [a, b] and [b, c] give [a, b, c].
                var l = tempList.SelectMany(p => p.TargetCharacterIds).Distinct().ToList();

                targetResult.TargetCharacterIds = l;
            }
            else
            {
                var l = this.IntersectAll(tempList.Select(p => p.TargetCharacterIds)).ToList();

                targetResult.TargetCharacterIds = l;
            }


        }

        private List<T> IntersectAll<T>(IEnumerable<IEnumerable<T>> lists)
        {
            // Starts from the first child's ids and intersects the rest into them, so [a, b] and
            // [b, c] give [b]; with no children the result is empty.
            HashSet<T> hashSet = new HashSet<T>(lists.FirstOrDefault() ?? Enumerable.Empty<T>());
            foreach (IEnumerable<T> list in lists.Skip(1))
                hashSet.IntersectWith(list);
            return hashSet.ToList();
        }

		public override string ToString()
		{
			string conjunction = LabelAttribute.GetText(this.MultiTargetType, "connection");

			string str = "";

			foreach (var target in this.Targets)
			{
				var targetString = target.ToString();

				str += targetString;
                // The conjunction label goes between the child texts but not after the last one.
                if (target != Targets.LastOrDefault())
                {
                    str += conjunction;
                }

			}

			return str;

		}


        public override bool IsSingleSelection
        {
            get
            {
                if (this.MultiTargetType == MultiTargetType.Or)
                {
                    return this.Targets.Any(p => p.IsSingleSelection);
                }
                else
                {
                    // An And combination counts as single only when it has exactly one child that
                    // is itself single; with two or more children it is never single.
                    return this.Targets.Count == 1 && this.Targets.First().IsSingleSelection;
                }
            }
        }
    }
}
