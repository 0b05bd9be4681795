// An example of the trigger editor: the program starts on the console web view, the way the README's
// run does; once the page has loaded its assets, the trigger editor opens for one timing, and the trigger that it
// hands back through Edited is printed. Cancel prints nothing.
using System;
using QuestNotesAndroid;
using QuestNotesClientHtml.View.Main.Editor.Trigger;
using QuestNotesClientHtml.View.Main.Window;
using QuestNotesCommon.Enums;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Entity;

namespace TriggerEditor
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var webView = new ConsoleWebView.ConsoleWebView();
            App.Start(webView);
            // after the start's login view, the editor
            webView.RootControl.Loaded += (s, e) => Open();

            // each line typed is the page's call (a call that waits for the page's answer returns, and the answer is
            // typed next)
            string line;
            // ReadLine gives null at the end of input, which ends the loop and the program.
            while ((line = Console.ReadLine()) != null)
            {
                webView.Call(line);
            }
        }

        /// <summary>
        /// the trigger editor for the trigger of a target selection
        /// </summary>
        private static void Open()
        {
            // the editor lists the trigger types for the character that is logged in
            UserDataManager.Character = new Character { CharacterBase = new CharacterBase { Name = "editor" } };
            var window = new WindowView<TriggerEdtiWindowView>();
            window.WindowContent.EditableTimingType = EditableTimingType.Target;
            // The handler prints the runtime type name of e.Value and then the value itself.
            window.WindowContent.Edited += (s, e) => Console.WriteLine("Edited {0}: {1}", e.Value.GetType().Name, e.Value);
            window.Show();
        }
    }
}
