/*
 * Runs an item drop check when the effect is shown. GetDropEffect keeps DropTarget as the raw tag
 * string, and Run only marks the effect as applied. GetDropEffectConsumer plays a sound and, on
 * the client whose own character is the actor, sends a DropMessage. Without a DropTarget the
 * message names the target character with EffectToObject; with one it names DropTarget with
 * EffectByItem.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Message;
using Bridge;
using QuestNotesCommon.Model.Entity;
using System.Threading.Tasks;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Effect;
using QuestNotesCommon.Manager;

namespace QuestNotesCommon.Effect
{
    /// <summary>
    /// アイテムを取得する効果
    /// </summary>
    [Browsable(false)]
    [Description("対象からアイテムを取得します。")]
    [Header("アイテム取得")]
    public class GetDropEffect
        : EffectBase
    {
        #region プロパティ

        /// <summary>
        /// キャラIDまたはピックアップフラグを取得します。
        /// </summary>
        [Header("取得キャラID")]
        [Description("直接取得の場合、IDを設定します。")]
        public string DropTarget
        {
            get;
            set;
        }
        #endregion
        #region メソッド

        /// <summary>
        /// Unlike the other effects, the tag here is a plain string, not a serialized object; an
        /// empty tag leaves DropTarget as it was.
        /// </summary>
        protected override void SetEffect()
        {
            if (!string.IsNullOrEmpty(EffectData.Tag))
            {
                DropTarget = EffectData.Tag;
            }
        }

        public override void DataReflect()
        {
            EffectData.Tag = DropTarget;
        }

        /// <summary>
        /// When DropTarget is set, the tag is replaced with the id of currentData's effectable
        /// data; ActualValue 1 is set in every case.
        /// </summary>
        public override void Run(IActionData currentData, IActionData actionData = null)
        {
            if (!string.IsNullOrEmpty(DropTarget))
            {
                EffectData.Tag = currentData.EffectableData.Id;
            }
            EffectData.ActualValue = 1;
        }

        public override string ToString(bool isContinue)
        {
            // isContinue picks the connective ending, so the text can chain into the next effect's
            // sentence.
            string joinText = "する。";
            if (isContinue)
            {
                joinText = "し、";
            }

            return string.Format(
                "アイテム取得判定を{0}",
                joinText
                );
        }

        public override string GetChainedText()
        {
            return "";
        }
        #endregion
    }

    [ConsumerType(typeof(GetDropEffect))]
    public class GetDropEffectConsumer : EffectConsumerBase<GetDropEffect>
    {
        #region メソッド

        public override Task<bool> ShowEffect(Character actionOwner, Character targetCharacter)
        {
            if (Effect.EffectData.IsEffected())
            {
                UserDataManager.SoundManager.PlaySystemSound("Sound/tips.mp3", 1);
                // Every client plays the sound, but only the client whose character is the actor
                // sends the message, so one drop request goes out per use.
                if (UserDataManager.Character.Id == actionOwner.Id)
                {
                    var drop = new DropMessage();
                    drop.CharacterId = actionOwner.Id;
                    // An empty DropTarget means the drop comes from the character hit; otherwise
                    // the stored id is sent as an item-based drop.
                    if (string.IsNullOrEmpty(Effect.DropTarget))
                    {
                        drop.TargetId = targetCharacter.Id;
                        drop.DropType = DropType.EffectToObject;
                    }
                    else
                    {
                        drop.TargetId = Effect.DropTarget;
                        drop.DropType = DropType.EffectByItem;
                    }
                    UserDataManager.QuestNotesClient.SendMessage(drop);
                }
            }
            return null;
        }

        #endregion
    }
}
