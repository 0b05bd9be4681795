/*
 * Composite trigger that combines a list of child triggers with And or Or. Evaluation walks the
 * list in order, gives each child this trigger's Revision and then asks it, and stops at the first
 * result that settles the outcome. The description joins the children's own texts, each with its
 * trailing 場合 removed, using the connection text of the combine type.
 */
namespace QuestNotesCommon.Trigger
{
    using System.Collections.Generic;
    using System.Text;

    using QuestNotesCommon.Attribute;
    using QuestNotesCommon.Model.Entity;

    /// <summary>
    /// 複数トリガークラス。
    /// </summary>
    [Header("複数トリガー")]
    [Description("複数のトリガーを利用した判定をします。")]
    public class MultiTrigger : TriggerBase
    {
        /// <summary>
        /// インスタンスを生成します。
        /// </summary>
        public MultiTrigger()
        {
            this.Triggers = new List<TriggerBase>();
            this.MultiTriggerType = MultiTriggerType.And;
        }

        /// <summary>
        /// 判定に使用するトリガー
        /// </summary>
        [Header("トリガー")]
        [Description("判定に使用するトリガーを指定します。")]
        public List<TriggerBase> Triggers { get; set; }

        /// <summary>
        /// タイプ
        /// </summary>
        [Header("種類")]
        [Description("トリガーの条件を指定します。")]
        public MultiTriggerType MultiTriggerType { get; set; }

        /// <summary>
        /// 判定を行います。
        /// </summary>
        /// <param name="context">判定時のコンテキスト</param>
        /// <returns>判定結果</returns>
        protected override bool IsTriggeredActual(TriggerContext context)
        {
            foreach (var trigger in this.Triggers)
            {
                // Each child receives this trigger's Revision before it is asked.
                trigger.ApplyRevision(this.Revision);
                bool result = trigger.IsTriggered(context);
                // And stops at the first false child and Or at the first true one, so later
                // children are never evaluated.
                if (!result && this.MultiTriggerType == MultiTriggerType.And)
                {
                    return false;
                }

                if (result && this.MultiTriggerType == MultiTriggerType.Or)
                {
                    return true;
                }
            }

            if (this.MultiTriggerType == MultiTriggerType.And)
            {
                // Reaching this point means no early return happened, so And gives true and Or
                // gives false; with an empty list the result is the same.
                return true;
            }

            return false;
        }

        /// <summary>
        /// 文字列表現を返します。
        /// </summary>
        /// <returns>文字列表現</returns>
        public override string ToString()
        {
            var builder = new MultiTriggerStringBuilder();
            foreach (var trigger in this.Triggers)
            {
                // Revisions are applied here as well, so each child is described under the same
                // revision it is evaluated with.
                trigger.ApplyRevision(this.Revision);
            }

            string text = builder.Create(this.Triggers, this.MultiTriggerType);
            return string.Format("{0}{1}場合", text, this.GetConnectString());
        }

        /// <summary>
        /// 複数トリガー文字列見ビルダクラス
        /// </summary>
        private class MultiTriggerStringBuilder
        {
            /// <summary>
            /// 最後のトリガーを保持します。
            /// </summary>
            private TriggerBase _lastTrigger = null;

            /// <summary>
            /// 文字列を作成します。
            /// </summary>
            /// <param name="triggers">トリガー内包リスト</param>
            /// <param name="type">複数条件タイプ</param>
            /// <returns>作成された文字列</returns>
            public string Create(IEnumerable<TriggerBase> triggers, MultiTriggerType type)
            {
                string connectionText = type.GetText("connection");
                var builder = new StringBuilder();
                foreach (var trigger in triggers)
                {
                    // _lastTrigger only records whether a child has already been written, so the
                    // connection text goes between items and never before the first; a new builder
                    // is made for each ToString call.
                    if (this._lastTrigger != null)
                    {
                        builder.Append(connectionText);
                    }

                    string triggerText = trigger.ToString();
                    // The ending is cut so the composite can add its own: a child text ending in
                    // の場合 loses three characters and one ending only in 場合 loses two. Example:
                    // XXの場合 becomes XX.
                    if (triggerText.EndsWith("の場合"))
                    {
                        triggerText = triggerText.Substring(0, triggerText.Length - 3);
                    }
                    else if (triggerText.EndsWith("場合"))
                    {
                        triggerText = triggerText.Substring(0, triggerText.Length - 2);
                    }

                    builder.Append(triggerText);
                    this._lastTrigger = trigger;
                }

                return builder.ToString();
            }
        }
    }
}
