/*
 * Defines an array-variable command and the consumer that runs it, covering both changes to a
 * stored list and reads that compute one value from it. GetValue returns an empty string for
 * mutating operations, and otherwise builds a result string from the list. SetValue then routes
 * the outcome in one of three ways. Mutations edit the list in place and raise OnChange. Reads
 * such as Get, Count or Contains go to the target variable. Arithmetic and string operations
 * replace the element at Index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuestNotesCommon.Command
{
    using Attribute;
    using Dependency;
    using Model;
    using Model.Event;
    using Model.Variable;
    using Utility;
    using Manager;
    using Extend;

    [Header("配列変数の操作")]
    [Description("配列変数を操作します。")]
    [Category("変数")]
    [RequiredAPI("ローカル変数の場合は通信なし")]
    public class VariableCollectionCommand : VariableOperationCommandBase
    {
        #region propaties

        /// <summary>
        /// Resolved through GetActualId only when IsRequireTargetVariable is true for the
        /// operation.
        /// </summary>
        [Header("代入変数ID")]
        [Description("代入先の変数のIDを指定します。")]
        [CommandControlMember(CommandControlMemberType.Variable)]
        public VariableId TargetVariableId { get; set; }

        /// <summary>
        /// Zero-based element position, resolved per invoker.
        /// </summary>
        [Header("位置")]
        [Description("配列の中の操作する位置を指定します。")]
        [CommandControlMember(CommandControlMemberType.Number)]
        public VariableProperty<int> Index { get; set; }

        public override CommandInvokeType CommandInvokerType
        {
            get { return CommandInvokeType.None; }
        }

        #endregion
        /// <summary>
        /// Defaults to appending, with empty identifiers and value and position 0.
        /// </summary>
        public VariableCollectionCommand()
        {
            OperationType = VariableOperationType.Add;
            Value = "";
            VariableId = "";
            Index = 0;

            TargetVariableId = "";

            ResponseId = "";
        }

        /// <summary>
        /// Adds the position and value only when the operation uses them, so Insert shows both and
        /// Clear shows neither.
        /// </summary>
        public override string ToString()
        {
            string statement = string.Format("[{0}]ID:{1}  操作:{2}", this.Name, this.VariableId, OperationType.GetText());

            if (OperationType.IsRequireIndex())
            {
                statement += " 位置：" + (string)Index;
            }

            if (OperationType.IsRequireValue())
            {
                statement += " 値：" + (string)Value;
            }

            return statement;
        }
    }

    [ConsumerType(typeof(VariableCollectionCommand))]
    public class VariableCollectionCommandConsumer : VariableOperationCommandConsumerBase<VariableCollectionCommand>
    {

        /// <summary>
        /// Returns false only after logging an error, which keeps SetValue from raising OnChange;
        /// operations not handled here return true without changing the list.
        /// </summary>
        private bool InvokeCollectionOperation(string value, IList<string> collection, int index)
        {
            if(this.Command.OperationType == VariableOperationCommandBase.VariableOperationType.Add)
            {
                collection.Add(value);
            }
            else if (this.Command.OperationType == VariableOperationCommandBase.VariableOperationType.Insert)
            {
                // Padding example: a list of 2 with index 5 first gains "" at 2, 3 and 4, then the
                // value is inserted at 5, leaving 6 elements.
                if (collection.Count() < index)
                {
                    for (int i = collection.Count(); i < index; i++)
                    {
                        collection.Add("");
                    }
                }

                collection.Insert(index, value);
            }
            else if (this.Command.OperationType == VariableOperationCommandBase.VariableOperationType.RemoveAt)
            {
                // An index equal to or past Count is logged as an error and reported as failure.
                if (collection.Count() > index)
                {
                    collection.RemoveAt(index);
                }
                else
                {
                    MasterUtility.AddLog("位置の指定が正しくありません。", CommandLogType.Error);
                    return false;
                }
            }
            else if (this.Command.OperationType == VariableOperationCommandBase.VariableOperationType.RemoveOf)
            {
                if (collection.Contains(value))
                {
                    collection.Remove(value);
                }
                else
                {
                    MasterUtility.AddLog("指定した値が含まれていません。", CommandLogType.Error);
                    return false;
                }
            }
            else if (this.Command.OperationType == VariableOperationCommandBase.VariableOperationType.Clear)
            {
                collection.Clear();
            }
            else if (this.Command.OperationType == VariableOperationCommandBase.VariableOperationType.Shuffle)
            {
                collection.Shuffle();
            }

            return true;
        }

        /// <summary>
        /// Result destination: the resolved TargetVariableId for read operations such as Get, Count
        /// or Contains, otherwise the source variable.
        /// </summary>
        protected override string GetTargetVariableId()
        {
            if (this.Command.OperationType.IsRequireTargetVariable())
            {
                return this.Command.TargetVariableId.GetActualId(this.Invoker);
            }

            return this._variableId;
        }

        /// <summary>
        /// Mutations ignore the incoming value and read Index and Value from the command
        /// themselves.
        /// </summary>
        protected override void SetValue(string value)
        {
            if (this.Command.OperationType.IsCollectionOperation())
            {
                var collection = UserDataManager.VariableManager.GetCollection(this._variableId, this.Invoker);
                int index = this.Command.Index.GetActualValue(this.Invoker);
                string inputValue = this.Command.Value.GetActualValue(this.Invoker);

                if(InvokeCollectionOperation(inputValue,collection,index))
                {
                    UserDataManager.VariableManager.OnChange(this._variableId, this.Invoker);
                }
            }
            else if (this.Command.OperationType.IsRequireTargetVariable())
            {
                UserDataManager.VariableManager.Set(this.GetTargetVariableId(), value, this.Invoker);
            }
            else
            {
                int index = this.Command.Index.GetActualValue(this.Invoker);
                UserDataManager.VariableManager.SetAt(this._variableId, index, value, this.Invoker);
            }
        }

        /// <summary>
        /// Mutations produce no value here, because SetValue performs them.
        /// </summary>
        protected override Task<string> GetValue(EventInvoker eventInvoker)
        {
            if (this.Command.OperationType.IsCollectionOperation())
            {
                return "".AsTask();
            }

            var collection = UserDataManager.VariableManager.GetCollection(this._variableId, eventInvoker);
            int index = this.Command.Index.GetActualValue(this.Invoker);
            string value = this.Command.Value.GetActualValue(eventInvoker);

            // The check applies to every read operation, including Count or Max, which do not use
            // the index.
            if (index < 0)
            {
                MasterUtility.AddLog("位置の指定が正しくありません。", CommandLogType.Error);
                return null;
            }

            return OperateCollection(collection, value, index).AsTask();
        }

        private string OperateCollection(IList<string> collection, string value, int index)
        {
            if (this.Command.OperationType == VariableOperationCommandBase.VariableOperationType.IndexOf)
            {
                return collection.IndexOf(value).ToString();
            }
            else if (this.Command.OperationType == VariableOperationCommandBase.VariableOperationType.Get)
            {
                if(collection.Count()>index)
                    return collection[index];

                return "";
            }
            else if (this.Command.OperationType == VariableOperationCommandBase.VariableOperationType.Count)
            {
                return collection.Count.ToString();
            }
            else if(this.Command.OperationType == VariableOperationCommandBase.VariableOperationType.Max)
            {
                // Elements go through ParseOrDefault<int>, and DefaultIfEmpty makes an empty list
                // give "0" instead of Max throwing.
                return collection.Select(p => p.ParseOrDefault<int>()).DefaultIfEmpty().Max().ToString ();
            }
            else if (this.Command.OperationType == VariableOperationCommandBase.VariableOperationType.Min)
            {
                return collection.Select(p => p.ParseOrDefault<int>()).DefaultIfEmpty().Min().ToString();
            }
            else if (this.Command.OperationType == VariableOperationCommandBase.VariableOperationType.Average)
            {
                // Average is a double, so ["1","2"] gives 1.5.
                return collection.Select(p => p.ParseOrDefault<int>()).DefaultIfEmpty().Average().ToString();
            }
            else if (this.Command.OperationType == VariableOperationCommandBase.VariableOperationType.Contains)
            {
                // Yields "True" or "False".
                return collection.Where(p => p == value).Any().ToString();
            }

            // Element operations start from the element at Index, or "0" past the end. Operate
            // combines it with the value, and SetValue stores the result with SetAt.
            string s = "0";
            if (collection.Count > index)
            {
                s = collection[index];
            }
            return Operate(s, value);
        }
    }
}
