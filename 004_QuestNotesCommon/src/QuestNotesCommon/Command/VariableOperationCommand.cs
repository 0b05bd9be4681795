using System;
using System.Threading.Tasks;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Message;
using QuestNotesCommon.Model.Event;
using QuestNotesCommon.Model.Variable;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Variable;
using QuestNotesCommon.Extend;
using QuestNotesCommon.DataContainer;
using QuestNotesCommon.Manager;
#if JAVASCRIPT
using QuestNotesCommon.JavaScript;
#endif

namespace QuestNotesCommon.Command
{
    public abstract class VariableOperationCommandConsumerBase<T> : VariableCommandConsumerBase<T>
        where T : VariableOperationCommandBase
    {
        protected override void Run(EventInvoker eventInvoker)
        {
            if (this.Command.OperationType == VariableOperationCommandBase.VariableOperationType.Save
                || this.Command.OperationType == VariableOperationCommandBase.VariableOperationType.SaveBoard
                || this.Command.OperationType == VariableOperationCommandBase.VariableOperationType.SaveGlobal)
            {
                
                _variableId = this.Command.VariableId.GetActualId(eventInvoker);
                _responseVariableId = this.Command.ResponseId.GetActualId(eventInvoker);
                string value = UserDataManager.VariableManager.Get(_variableId, this.Invoker);
                GetContainer(GetVariableType(_variableId, this.Command.OperationType)).Set(_variableId, value, false);
                this.SaveVariable(_variableId);
                return;
            }

            //削除
            if (this.Command.OperationType == VariableOperationCommandBase.VariableOperationType.Delete
                || this.Command.OperationType == VariableOperationCommandBase.VariableOperationType.DeleteBoard
                || this.Command.OperationType == VariableOperationCommandBase.VariableOperationType.DeleteGlobal)
            {
                _variableId = this.Command.VariableId.GetActualId(eventInvoker);
                _responseVariableId = this.Command.ResponseId.GetActualId(eventInvoker);
                UserDataManager.VariableManager.Delete(_variableId, this.Invoker);
                TaskSource.TrySetResult(true); 
                return;
            }

            //読み込み
            if (this.Command.OperationType == VariableOperationCommandBase.VariableOperationType.Load
                || this.Command.OperationType == VariableOperationCommandBase.VariableOperationType.LoadBoard
                || this.Command.OperationType == VariableOperationCommandBase.VariableOperationType.LoadGlobal)
            {
                _variableId = this.Command.VariableId.GetActualId(eventInvoker);
                _responseVariableId = this.Command.ResponseId.GetActualId(eventInvoker);
                LoadVariable();
                return;
            }

            base.Run(eventInvoker);
        }

        private IVariableContainer GetContainer(VariableType type)
        {
            if (type == VariableType.Character)
            {
                return DataContainerManager.CharacterScenarioContainer.GetCurrentCharacterScenario().VariableContainer;
            }

            if (type == VariableType.Global)
            {
                return
                    DataContainerManager.CharacterScenarioContainer.GetCurrentCharacterScenario()
                        .Scenario.VariableContainer;
            }

            if (type == VariableType.Board)
            {
                return UserDataManager.Character.Board.VariableContainer;
            }

            if (type == VariableType.Party)
            {
                return UserDataManager.Character.Party.VariableContainer;
            }

            return null;
        }

        private void LoadVariable()
        {
            VariableMessage variableMessage = new VariableMessage();
            variableMessage.OperationType = VariableOperationType.Get;
            variableMessage.VariableId = _variableId;
            variableMessage.VariableType = GetVariableType(_variableId, this.Command.OperationType);

            if (variableMessage.VariableType == VariableType.Character)
            {
                Action<IVariable> callbackCharacterVariable = p =>
                {
                    if (p != null)
                    {
                        UserDataManager.VariableManager.Set(p.PrivateId, p.Value, this.Invoker);
                    }

                    TaskSource.TrySetResult(true);
                };
                UserDataManager.QuestNotesClient.SendReplyMessage(variableMessage, callbackCharacterVariable);
                return;
            }

            Action<ISharedVariable> callback = p =>
            {
                if (p != null)
                {
                    lock (UserDataManager.VariableManager)
                    {
                        UserDataManager.VariableManager.Set(p.PrivateId, p.Value, this.Invoker);
                        UserDataManager.VariableManager.SetLocker(p.PrivateId, p.Locker);
                    }
                }

                TaskSource.TrySetResult(true);
            };

            UserDataManager.QuestNotesClient.SendReplyMessage(variableMessage, callback);
        }

        protected void SaveVariable(string variableId)
        {
            VariableType variableType = GetVariableType(variableId, this.Command.OperationType);
            Task<bool?> task =
                UserDataManager.VariableManager.Save(variableId, this.Invoker, variableType, false)
                    .ContinueWith(p => (bool?) p.Result);

            this.GoNextOrCallNext(task);
        }

        protected string Operate(string variable, string replaceValue)
        {
            double? valueDouble = MathUtility.ParseOrDefault<double>(replaceValue);
            double? variableVallueDouble = MathUtility.ParseOrDefault<double>(variable);

            if (this.Command.OperationType == VariableOperationCommandBase.VariableOperationType.Substitute)
            {
                return Substitute(replaceValue);
            }

            if (this.Command.OperationType == VariableOperationCommandBase.VariableOperationType.Plus)
            {
                return Plus(variable, replaceValue, valueDouble, variableVallueDouble);
            }

            if (valueDouble == null)
            {
                MasterUtility.AddLog("値が数値ではありません。", CommandLogType.Error);
                return null;
            }

            if (this.Command.OperationType == VariableOperationCommandBase.VariableOperationType.Remove)
            {
                return Remove(variable, (int)valueDouble.Value);
            }

            if (this.Command.OperationType == VariableOperationCommandBase.VariableOperationType.RemoveFromtTop)
            {
                return RemoveFromTop(variable, (int)valueDouble.Value);
            }

            if (variableVallueDouble == null)
            {
                MasterUtility.AddLog("変数の内容が数値ではありません。", CommandLogType.Error);
                return null;
            }

            return DoNumericOperation(variableVallueDouble.Value, valueDouble.Value);
        }

        private string DoNumericOperation(double variableValue, double value)
        {
            if (this.Command.OperationType == VariableOperationCommandBase.VariableOperationType.Multiple)
            {
                return (variableValue * value).ToString();
            }
            if (this.Command.OperationType == VariableOperationCommandBase.VariableOperationType.Divide)
            {
                if (value == 0)
                {
                    MasterUtility.AddLog("0で除算することはできません。", CommandLogType.Error);
                    return null;
                }
                return (variableValue / value).ToString();
            }
            if (this.Command.OperationType == VariableOperationCommandBase.VariableOperationType.Subtract)
            {
                return (variableValue - value).ToString();
            }
            if (this.Command.OperationType == VariableOperationCommandBase.VariableOperationType.Surplus)
            {
                if (value == 0)
                {
                    MasterUtility.AddLog("0で剰余することはできません。", CommandLogType.Error);
                    return null;
                }

                return (variableValue % value).ToString();
            }
            return null;
        }

        private string Plus(string variable, string replaceValue, double? valueDouble, double? variableVallueDouble)
        {
            if (valueDouble != null && variableVallueDouble != null)
            {
                return (valueDouble + variableVallueDouble).ToString();
            }

            if (string.IsNullOrEmpty(variable))
            {
                return replaceValue;
            }

            return variable + replaceValue;
        }

        private string Substitute(string replaceValue)
        {
            return replaceValue;
        }

        private string RemoveFromTop(string variable, int index)
        {
            if (variable.Length > index)
            {
                return variable.Remove(0, index);
            }

            return "";
        }

        private string Remove(string variable, int index)
        {
            if (variable.Length > index)
            {
                return variable.Remove(index);
            }

            return null;
        }

        private VariableType GetVariableType(string taregetId, VariableOperationCommandBase.VariableOperationType type)
        {
            if (type == VariableOperationCommandBase.VariableOperationType.Save || type ==
                                                                            VariableOperationCommandBase
                                                                                .VariableOperationType.Load
                                                                            || type ==
                                                                            VariableOperationCommandBase
                                                                                .VariableOperationType.Delete)
            {
                return VariableType.Character;
            }
            if (type == VariableOperationCommandBase.VariableOperationType.LoadBoard || type ==
                                                                                VariableOperationCommandBase
                                                                                    .VariableOperationType.SaveBoard
                                                                                ||
                                                                                type ==
                                                                                VariableOperationCommandBase
                                                                                    .VariableOperationType.DeleteBoard
                )
            {
                return VariableType.Board;
            }
            if (type == VariableOperationCommandBase.VariableOperationType.LoadGlobal || type ==
                                                                               VariableOperationCommandBase
                                                                                   .VariableOperationType.SaveGlobal
                                                                               ||
                                                                               type ==
                                                                               VariableOperationCommandBase
                                                                                   .VariableOperationType.DeleteGlobal
                )
            {
                return VariableType.Global;
            }

            return UserDataManager.VariableManager.GetVariableType(taregetId, Invoker);
        }
    }
}
