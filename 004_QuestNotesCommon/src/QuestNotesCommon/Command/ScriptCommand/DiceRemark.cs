using QuestNotesCommon.Enums;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Model.Action;
using System.Collections.Generic;
using System.Linq;

#if JAVASCRIPT
using QuestNotesCommon.JavaScript;
#endif


namespace QuestNotesCommon.Command.ScriptCommand
{
    [Bridge.ReflectableAttribute]
    [System.Runtime.Serialization.DataContract]
    public class DiceRevision
    {
        [System.Runtime.Serialization.DataMember]
        public Enums.Statuses Status { get; set; }

        [System.Runtime.Serialization.DataMember]
        public int Value { get; set; }

        [System.Runtime.Serialization.DataMember]
        public List<int> Dices { get; set; }

        [System.Runtime.Serialization.DataMember]
        public bool IsAdd { get; set; }

        public DiceRevision()
        {
            this.Dices = new List<int>();
        }

        public int GetDiceCount()
        {
            return this.Dices.Count;
        }

        public int GetValue()
        {
            if (this.IsAdd)
            {
                return this.Value;
            }
            return this.Value * -1;
        }
    }

    [System.Runtime.Serialization.DataContract]
    [Bridge.ReflectableAttribute]
    public class DiceTargetValue
    {
        [System.Runtime.Serialization.DataMember]
        public int TargetValue { get; set; }

        [System.Runtime.Serialization.DataMember]
        public ComparisonOperator ComparisonOperator { get; set; }

        public bool IsSuccess(DiceRoll roll)
        {
            HitResult result = DiceUtility.GetDiceResult(roll.Dices);

            if (result == HitResult.Critical)
            {
                return true;
            }

            if (result == HitResult.Fumble)
            {
                return false;
            }

            return this.ComparisonOperator.IsMatch(roll.GetResultValue(), this.TargetValue);

        }

    }

    [Bridge.ReflectableAttribute]
    [System.Runtime.Serialization.DataContract]
    public class DiceRoll : IDicesData
    {
        [System.Runtime.Serialization.DataMember]
        public DiceTargetValue DiceTargetValue { get; set; }

        [System.Runtime.Serialization.DataMember]
        public List<DiceRevision> Revisions { get; set; }

        [System.Runtime.Serialization.DataMember]
        public List<int> Dices { get; set; }

        [System.Runtime.Serialization.DataMember]
        public string CharacterId { get; set; }

        public List<int> HitDices
        {
            get
            {
                var hitdices = new List<int>();
                hitdices.AddRange(this.Dices);

                foreach (var item in this.Revisions)
                {
                    if (item.IsAdd)
                    {
                        hitdices.AddRange(item.Dices);
                    }
                    else
                    {
                        hitdices = hitdices.Take(hitdices.Count - item.GetDiceCount()).ToList();
                    }
                }

                return hitdices;
            }

            set
            {
            }
        }

        public int HitValue
        {
            get
            {
                return GetResultValue();
            }

            set
            {

            }

        }

        public DiceRoll()
        {
            this.Dices = new List<int>();
            this.Revisions = new List<DiceRevision>();
        }

        public int GetResultValue()
        {
            return this.HitDices.Sum(p => p) + this.Revisions.Sum(p => p.GetValue());
        }

        public bool IsCheck()
        {
            return this.DiceTargetValue != null;
        }
    }
}
