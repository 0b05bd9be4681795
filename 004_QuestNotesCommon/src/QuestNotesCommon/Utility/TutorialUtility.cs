/*
 * Finds the tutorial tied to a value and shows it, gated by a user opt-in held in the shared
 * config data. The generic overload reads a TutorialAttribute from an enum member or from the
 * object's runtime type, or asks an ITutorialData for its tutorial, then passes a TutorialType to
 * the second overload. That overload asks once whether tutorials are wanted, stores the answer in
 * IsEnableTutorial, and records each shown type in TutorialSet. The third method picks the window
 * text, preferring a device-specific description.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using QuestNotesCommon.Attribute;
using QuestNotesCommon.Dependency;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Client;
using QuestNotesCommon.Model.Entity;
using QuestNotesCommon.View;
using QuestNotesCommon.Extend;
namespace QuestNotesCommon.Utility
{
    public static class TutorialUtility
    {
        /// <summary>
        /// Returns null rather than a completed task when no tutorial is found, so callers that
        /// await the result must check for null first.
        /// </summary>
        public static Task ShowTutorial<T>(T obje)
        {
            var type = typeof(T);
            TutorialAttribute attr = null;
            if (type.IsEnum)
            {
                // The attribute sits on the enum field, so the member name is needed to look up
                // that field.
                var value = Enum.GetName(type, obje);
                attr = ((FieldInfo)type.GetField(value)).GetCustomAttributes(typeof(TutorialAttribute), false)
                                      .OfType<TutorialAttribute>().FirstOrDefault();
            }
            else
            {
                if (obje is ITutorialData)
                {
                    var tutorial = ((ITutorialData)obje).GetTutorial();
                    if (tutorial == null)
                    {
                        return null;
                    }
                    else
                    {
                        return ShowTutorial(tutorial.Value);
                    }
                }

                // Uses the runtime type, so an attribute on a derived class is found even when T
                // is a base type.
                type = obje.GetType();
                attr = ((MemberInfo)type).GetCustomAttributes(true)
                                      .OfType<TutorialAttribute>().FirstOrDefault();
                

            }
            if (attr != null)
            {
                return ShowTutorial(attr.Tutorial);
            }
            return null;
        }
        public static Task ShowTutorial(TutorialType type)
        {
            var taskSource = new TaskCompletionSource<bool>();
            var configData = UserDataManager.ConfigData;
            // A null value means the user has not yet answered the OK/Cancel prompt.
            if(configData.IsEnableTutorial == null)
            {
                var msg = "チュートリアルを表示しますか？";

                TaskExtend.ContinueWithOnDispatcher(DependencyUtility.Current.ShowModalNotifyTaskAsync(msg, NotifyWindowButton.OKCancel, NotifyWindowType.Info, null), (p) =>
                {

                    configData.IsEnableTutorial = p.Result == true;
                    if (p.Result == true)
                    {

                        // The recursive call now takes the once-only branch; its task is not
                        // awaited, so taskSource completes right away.
                        ShowTutorial(type);
                    }
                    taskSource.TrySetResult(true);
                });

                return taskSource.Task;
            }
            else if (configData.IsEnableTutorial == true && !configData.TutorialSet.Contains(type.ToString()))
            {
                configData.TutorialSet.Add(type.ToString());
                return ShowTutorialMannualy(type);
                
            }
            taskSource.TrySetResult(true);
            return taskSource.Task;
        }
        public static Task ShowTutorialMannualy(TutorialType type)
        {

            var deviceType = DependencyUtility.Current.GetDeviceType();
            // Device-specific text wins when it is non-empty; otherwise the generic text, fetched
            // with null, is used.
            var text = DescriptionAttribute.GetText(type, deviceType.GetMnaipulationType());
            string displayText = DescriptionAttribute.GetText(type, null);

            if (!string.IsNullOrEmpty(text))
            {
                displayText = text;
            }

            return DependencyUtility.Current.ShowModalNotifyTaskAsync(displayText, NotifyWindowButton.OK, NotifyWindowType.Tutorial, null);

        }
    }
}
