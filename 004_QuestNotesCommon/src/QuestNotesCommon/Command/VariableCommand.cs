/*
 * Defines the single-variable operation command and its consumer, which reads the variable's
 * current value, resolves the command's value for the invoker, and combines them with the
 * inherited Operate.
 */
using System;
using System.Threading.Tasks;

namespace QuestNotesCommon.Command
{
    using Attribute;
    using Dependency;
    using Model;
    using Model.Variable;
    using Utility;
    using Manager;
    using Model.Event;
    using Extend;

    [Header("変数の操作")]
    [Description("変数を操作します。")]
    [Category("変数")]
    [RequiredAPI("ローカル変数の場合は通信なし")]
    public class VariableCommand : VariableOperationCommandBase
    {
        #region propaties

        public override CommandInvokeType CommandInvokerType
        {
            get { return CommandInvokeType.None; }
        }

        #endregion

        /// <summary>
        /// Defaults to substitution, with empty identifiers and value.
        /// </summary>
        public VariableCommand()
        {
            this.OperationType = VariableOperationType.Substitute;
            this.Value = "";
            this.VariableId = "";
            this.ResponseId = "";
        }


        /// <summary>
        /// Both branches use full-width spaces; the value appears only for operations where
        /// IsRequireValue is true.
        /// </summary>
        public override string ToString()
        {
            if (OperationType.IsRequireValue())
            {
                return string.Format("[{0}]ID:{1}　操作:{2}　値:{3}", this.Name, this.VariableId, OperationType.GetText(), this.Value);
            }
            else
            {
                return string.Format("[{0}]ID:{1}　操作:{2}　", this.Name, this.VariableId, OperationType.GetText());
            }
        }
    }

    [ConsumerType(typeof(VariableCommand))]
    public class VariableCommandConsumer : VariableOperationCommandConsumerBase<VariableCommand>
    {

        /// <summary>
        /// Both the stored value and the command value are resolved against the same invoker, and
        /// the result is returned as a completed task.
        /// </summary>
        protected override Task<string> GetValue(EventInvoker eventInvoker)
        {
            string value = UserDataManager.VariableManager.Get(this._variableId, eventInvoker);
            string inputValue = this.Command.Value.GetActualValue(eventInvoker);

            return Operate(value, inputValue).AsTask();
        }
    }
}
