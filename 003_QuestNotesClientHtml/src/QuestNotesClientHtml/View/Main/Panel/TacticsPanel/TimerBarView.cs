/*
 * Drives a script-side progress bar used as a countdown. Duration, start, stop and reset are
 * forwarded to script functions, and the script reports the end through OnElapsed, which becomes
 * the Elapsed event only while the timer counts as running.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using QuestNotesCommon.Extend;
using QuestNotesCommon.Manager;
using QuestNotesCommon.Model.Action;
using QuestNotesCommon.ViewModel;
using System;

using System.Runtime.CompilerServices;

using System.Security.Principal;

namespace QuestNotesClientHtml.View.Main.Panel.TacticsPanel
{
    public class TimerBarView : HtmlControlBase
    {
        public TimeSpan TimeSpan { get; set; }

        public event EventHandler Elapsed;

        public bool IsRunning { get; set; }

        HtmlElement container;
        private HtmlElement progressBar;

        public TimerBarView()
        {
            this.InitializeComponent();
            this.Loaded += TimerBarView_Loaded;
        }

        void TimerBarView_Loaded(object sender, EventArgs e)
        {
            // The duration is sent only on load, so TimeSpan must be set before the view loads. A
            // Start requested before load is replayed here.
            this.Invoke("setDuration", TimeSpan.TotalSeconds);

            if (IsRunning)
            {
                this.Invoke("start");
            }
        }
        
        public void Start()
        {
            this.IsRunning = true;

            // Before load, only the flag is set, and the loaded handler issues the script start.
            if (!this.IsLoaded)
            {
                return;
            }

            this.Invoke("start");
        }

        public void Stop()
        {
            this.IsRunning = false;
            this.Invoke("stop");
        }

        public void Reset()
        {
            this.Invoke("reset");
        }
        
        [ScriptCallable(typeof(ScriptCaller<TimerBarView>))]
        public void OnElapsed()
        {
            // After Stop, a late elapse reported by the script is ignored, so Elapsed is never
            // raised for a stopped timer.
            if (!this.IsRunning)
            {
                return;
            }
            if (this.Elapsed != null)
            {
                this.Elapsed(this, new EventArgs());
            }
        }
        #region IHtmlControl members

        private void InitializeComponent()
        {
            this.container = this.FindElement("container");
            this.progressBar = this.FindElement("progressBar");
        }

        #endregion
    }
}
