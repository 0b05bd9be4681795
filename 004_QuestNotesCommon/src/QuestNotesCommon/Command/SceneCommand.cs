/*
 * Defines the scene command, whose single setting chooses between the active and the inactive
 * scene.
 */
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Model.Variable;
using System;

namespace QuestNotesCommon.Command
{
    [Description("アクティブシーン・非アクティブシーンを切り替えます。")]
    [Header("シーンの変更")]
    [Category("ボード")]
    [RequiredAPI]
    [Shared]
    public class SceneCommand : CommandBase
    {
        [Header("アクティブ")]
        [Description("アクティブシーンにするか非アクティブシーンにするかを設定します。")]
        public bool IsActivate { get; set; }

        public SceneCommand()
            :base()
        {
            // New commands default to switching to the active scene.
            this.IsActivate = true;
        }

        public override System.String ToString()
        {
            return string.Format("[{0}] アクティブ：{1} ", this.Name, this.IsActivate);
        }
    }
}
