/*
 * Presents a reaction with the base sequence alone, so reactions trigger no further reactions.
 */
using System;
using QuestNotesCommon.Utility;
using QuestNotesCommon.Extend;

namespace QuestNotesCommon.Model.Action.Presenter
{
    public class ReactionDataPresenter : ActionDataPresenterBase<ReactionData>
    {
        public ReactionDataPresenter(ReactionData actionData)
            : base(actionData)
        {
        }
    }
}
