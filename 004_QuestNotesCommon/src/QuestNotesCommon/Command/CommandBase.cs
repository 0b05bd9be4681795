/*
 * Base of every event command. The XmlInclude list lets XmlSerializer read and write each derived
 * command type through a CommandBase reference. Every instance gets a fresh GUID Id, its display
 * Name comes from the Header attribute, and its Header text comes from ToString. Invoke and
 * InvokeAsBackground run a single command by wrapping it in a new EventData: Invoke goes through
 * the event manager's BreakAndInvoke, and InvokeAsBackground goes through its Invoke with a
 * background invoker. GetAttributeTypeText turns the Shared and RequiredAPI attribute texts into
 * one label.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Event;
using System;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace QuestNotesCommon.Command
{
    /// <summary>
    /// コマンド処理
    /// </summary>
    [XmlInclude(typeof(HomePointCommand))]
    [XmlInclude(typeof(StopCommand))]
    [XmlInclude(typeof(ShopCommand))]
    [XmlInclude(typeof(CheckCommand))]
    [XmlInclude(typeof(CharacterRefreshCommand))]
    [XmlInclude(typeof(ClassCommand))]
    [XmlInclude(typeof(SceneCommand))]
    [XmlInclude(typeof(LoopCommand))]
    [XmlInclude(typeof(FocusCommand))]
    [XmlInclude(typeof(MoneyCommand))]
    [XmlInclude(typeof(CreateTipObjectCommand))]
    [XmlInclude(typeof(ChangeObjectPropertyCommand))]
    [XmlInclude(typeof(PartyCommand))]
    [XmlInclude(typeof(CharacterAIChangeCommand))]
    [XmlInclude(typeof(DisableCommand))]
    [XmlInclude(typeof(AnimationCommand))]
    [XmlInclude(typeof(TalkMessageCommand))]
    [XmlInclude(typeof(ColorBalanceCommand))]
    [XmlInclude(typeof(ResetStatusCommand))]
    [XmlInclude(typeof(ChangeVisibilityCommand))]
    [XmlInclude(typeof(EventOperationCommand))]
    [XmlInclude(typeof(ShapeControlCommand))]
    [XmlInclude(typeof(VariableCollectionCommand))]
    [XmlInclude(typeof(SystemControlCommand))]
    [Bridge.Reflectable(Inherits = true)]
    [XmlInclude(typeof(BoardEffectCommand))]
    [XmlInclude(typeof(BackgroundCommand))]
    [XmlInclude(typeof(SoundCommand))]
    [XmlInclude(typeof(DeleteObjectCommand))]
    [XmlInclude(typeof(DeleteTipObjectCommand))]
    [XmlInclude(typeof(CreateObjectCommand))]
    [XmlInclude(typeof(SkillCommand))]
    [XmlInclude(typeof(CharacterEquipCommand))]
    [XmlInclude(typeof(LoadDataCommand))]
    [XmlInclude(typeof(EventInvokeCommand))]
    [XmlInclude(typeof(ButtonControlCommand))]
    [XmlInclude(typeof(IfCommand))]
    [XmlInclude(typeof(ItemCommand))]
    [XmlInclude(typeof(EventSenderCommand))]
    [XmlInclude(typeof(MoveCommand))]
    [XmlInclude(typeof(EventSyncCommand))]
    [XmlInclude(typeof(BranchCommand))]
    [XmlInclude(typeof(TipCommand))]
    [XmlInclude(typeof(WindowCommand))]
    [XmlInclude(typeof(CommentCommand))]
    [XmlInclude(typeof(MessageCommand))]
    [XmlInclude(typeof(ImageControlCommand))]
    [XmlInclude(typeof(WaitCommand))]
    [XmlInclude(typeof(VariableSpecialCommand))]
    [XmlInclude(typeof(TextControlCommand))]
    [XmlInclude(typeof(VariableCommand))]
    [XmlInclude(typeof(NavigateCommand))]
    [XmlInclude(typeof(QuestStateCommand))]
    [XmlInclude(typeof(ExperienceCommand))]
    public abstract class CommandBase : ICommandData, ICommandSupportObject,IEntity,ISerializedCloneable
    {
        // Read from the HeaderAttribute of the runtime type. It is not serialized.
        [XmlIgnore]
        public string Name
        {
            get
            {
                return HeaderAttribute.GetText(this);
            }
        }

        // Delegates to ToString, so each derived command's ToString override supplies this text.
        [XmlIgnore]
        public string Header
        {
            get
            {
                return this.ToString();
            }
        }

        /// <summary>
        /// 削除できない設定（GO NEXT等）はこのプロパティを上書きしてNoneを返すように
        /// </summary>
        [XmlIgnore]
        public virtual CommandInvokeType CommandInvokerType
        {
            get { return CommandInvokeType.Own; }
        }

        public CommandBase()
        {
            // XmlSerializer runs this constructor and then sets Id from the stored data, so a
            // deserialized command keeps its saved Id rather than the new GUID.
            this.Id = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// 現在実行中のイベントをBreakしてバックグラウンドで再生する
        /// </summary>
        public void InvokeAsBackground()
        {
            // A fresh invoker marked as background carries a one-command event. The event
            // manager's Invoke is called, not BreakAndInvoke.
            var invoker=new EventInvoker();

            invoker.EventData = new EventData();
            invoker.IsBackground = true;
            invoker.EventData.CommandList.Add(this);

            UserDataManager.EventManager.Invoke(invoker);
        }

        /// <summary>
        /// 指定したコンテキストで実行する
        /// </summary>
        public Task<bool> Invoke(EventInvoker invoker = null)
        {
            // A passed invoker is reused with Index reset to 0, and its EventData is replaced, so
            // only this command runs from the start.
            if (invoker == null)
            {
                invoker = new EventInvoker();
            }
            else
            {
                invoker.Index = 0;
            }

            invoker.EventData = new EventData();
            invoker.EventData.CommandList.Add(this);

            // The single invoker is passed as a one-element array.
            return UserDataManager.EventManager.BreakAndInvoke(new[] { invoker });
        }

        /// <summary>
        /// IDも再生成した同一のインスタンスを生成する。
        /// </summary>
        public CommandBase CloneWithNewId()
        {
            var result = this.Clone();
            // The clone gets its own GUID, so the copy and the original do not share an Id.
            result.Id = Guid.NewGuid().ToString();
            return result;
        }

        /// <summary>
        /// REST API及び通信・共有の属性定義を返す。
        /// </summary>
        public string GetAttributeTypeText()
        {
            // Equal texts are merged into one label, and different texts give a shared part and a
            // communication part. For example, if both are null the result is "通信・共有：" followed by
            // "-".
            var requiredApi = RequiredAPIAttribute.GetText(this);
            var shared = SharedAttribute.GetText(this);
            
            var result =  "";

            if (shared == requiredApi)
            {
                result = "通信・共有：";
                result += GetAttributeText(shared);
            }
            else
            {
                result = "共有：" + GetAttributeText(shared);
                result += "、 通信：" + GetAttributeText(requiredApi);
            }

            return result;
        }

        // Used for both attribute texts. A null text (attribute absent) maps to "-", an empty text
        // maps to "○", and any other text is returned as is.
        private static string GetAttributeText(string shared)
        {
            if (shared == null)
            {
                return "-";
            }
            else if (shared == "")
            {
                return "○";
            }
            else
            {
                return shared;
            }

        }

        // Consumers report this value as their CommandId.
        public string Id { get; set; }
    }
}
