/*
 * An inclusive distance range; the one-argument constructor leaves Min at 0.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace QuestNotesCommon.Model.Target
{
	[DataContract]
	public class Range
	{
		public Range(int max)
		{
			this.Max = max;
		}

		/// <summary>
		/// Max is the first parameter and Min the second.
		/// </summary>
		public Range(int max, int min)
		{
			this.Max = max;
			this.Min = min;
		}

		[DataMember]
		public int Min { get; set; }
		[DataMember]
		public int Max { get; set; }

		/// <summary>
		/// Both ends are inclusive: Range(3, 1) accepts 1, 2 and 3 and rejects 0 and 4.
		/// </summary>
		public bool IsSuit(int distance)
		{
			if (this.Max < distance)
			{
				//範囲外
				return false;
			}

			if (this.Min > distance)
			{
				//範囲外
				return false;
			}

			return true;
		}

		public override string ToString()
		{
			// Range(3) shows "3", and Range(3, 1) shows "1～3".
			if (this.Min == 0)
			{
				return this.Max.ToString();
			}
			return string.Format("{0}～{1}", this.Min, this.Max);
		}
	}
}
