/*
 * Shows a detail view with a 1.5-second auto-close when the user's config enables it. Otherwise it
 * passes a null timeout, so the call itself sets no close delay.
 */
using QuestNotesCommon.Interface;
using QuestNotesCommon.Manager;
using System;
using System.Threading.Tasks;

namespace QuestNotesCommon.Dependency
{
    public static class IDependencyContextExtned
    {
        public static Task ShowAutoClosableDetailViewTaskAsync(this IDependencyContext context,IDetailData data)
        {
            if( UserDataManager.ConfigData.IsDetailAutoClose)
            {
                return context.ShowDetailViewTaskAsync(data, TimeSpan.FromMilliseconds(1500));
            }
            else
            {
                return context.ShowDetailViewTaskAsync(data, null);
            }
        }   
    }
}
