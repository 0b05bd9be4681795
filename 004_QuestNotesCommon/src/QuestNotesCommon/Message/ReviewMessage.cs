/*
 * Review of a scenario with a rate and description, plus helpers that convert between negative
 * rates and ReportReason values.
 */
using System.Runtime.Serialization;
using QuestNotesCommon.Attribute.Validation;

namespace QuestNotesCommon.Message
{
    public class ReviewMessage : MessageBase
    {
        [DataMember]
        [ValueLength(50)]
        public string ScenarioId { get; set; }

        [DataMember]
        [ValueRange(10, -10)]
        public int Rate { get; set; }

        [DataMember]
        [ValueLength(300)]
        public string Description { get; set; }
    }

    public static class ReportReasonUtility
    {
        public static ReportReason FromRate(int rate)
        {
            // The mapping runs in two steps: negate, then subtract one. Rate -1 gives index 0 and
            // -3 gives 2. ToRate reverses this, so index 2 gives -3. Rates of 0 or above produce
            // negative indexes.
            rate = rate * -1;
            rate--; // indexを調整

            return Utility.EnumUtility.ToEnum<ReportReason>(rate);
        }

        public static int ToRate(this ReportReason reason)
        {
            int rate = (int)reason;
            rate++; // indexを調整
            rate = rate * -1;
            return rate;
        }
    }
}
