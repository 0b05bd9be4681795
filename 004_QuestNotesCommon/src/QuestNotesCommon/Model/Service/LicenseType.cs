/*
 * [Flags] licence terms. NoCharge is 3, the same bits as By | Share.
 */
using System;

namespace QuestNotesCommon.Model.Service
{
    [Flags]
    public enum LicenseType : int
    {
        PublicDomain = 0,
        By = 1,
        Share = 2,
        NoCharge = 3,
        Inheritance = 4
    }
}
