/*
 * Kinds of plot trigger; Reaction has no label and is marked Browsable(false), so only Action and
 * ReactionTarget carry labels.
 */
using System;
using QuestNotesCommon.Attribute;

namespace QuestNotesCommon.Trigger
{
    public enum PlotTriggerType
    {
        [Label("アクション")]
        Action,
        [Browsable(false)]
        Reaction,
        [Label("リアクション")]
        ReactionTarget,
    }
}
