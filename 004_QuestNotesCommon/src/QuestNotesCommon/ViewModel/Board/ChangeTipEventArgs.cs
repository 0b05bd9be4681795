/*
 * Carries one board tip and whether it was removed; adds and redraws of overlapping tips arrive
 * with IsDeleted false.
 */
using System;

namespace QuestNotesCommon.ViewModel.Board
{
    public class ChangeTipEventArgs : EventArgs
    {
        public TipColorRange TipColorRange { get;  }
        public bool IsDeleted { get; }

        public ChangeTipEventArgs(TipColorRange tipColorRange, bool isDeleted)
        {
            TipColorRange = tipColorRange;
            IsDeleted = isDeleted;
        }
    }
}
