/*
 * Scenario kinds. Session, Single and OpenBoard are Browsable(false), leaving Multi browsable, and
 * Single and Multi share one label.
 */
using QuestNotesCommon.Attribute;
using System;

namespace QuestNotesCommon.Model.Entity
{
    public enum ScenarioType
    {
        [Label("セッション用")]
        [Browsable(false)]
        Session,

        [Label("クエスト用")]
        [Browsable(false)]
        Single,

        [Label("クエスト用")]
        Multi,

        [Browsable(false)]
        [Label("オープンボード用")]
        OpenBoard,
    }
}
