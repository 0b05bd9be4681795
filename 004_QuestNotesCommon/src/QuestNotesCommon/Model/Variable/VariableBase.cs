/*
 * Base for variable entities, supplying a ValueChanged event that containers can raise directly.
 */
using System;
using System.Runtime.Serialization;
using PhoneGapSharpCore;

namespace QuestNotesCommon.Model.Variable
{
    /// <summary>
    /// 変数エンティティの基底クラス（値の変更を通知する）
    /// </summary>
    [DataContract(IsReference = true)]
    public abstract class VariableBase : StructuralObjectBase
    {
        /// <summary>
        /// 値が変更された
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// 値の変更を通知する
        /// </summary>
        public void OnValueChanged()
        {
            // Copying the delegate means a handler that unsubscribes between the null check and
            // the call cannot cause a null call.
            var handler = ValueChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
