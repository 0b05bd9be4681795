/*
 * Wraps sound playback as commands keyed by a string id. Each control method passes a command
 * name, the id, and a source or volume where needed, to Invoke. The three ScriptCallable handlers
 * turn id callbacks into the MediaError, MediaLoaded and MediaEnded events. The id is the only
 * link between a command and its later callback, so callers must reuse the id they passed to
 * Create.
 */
using System;
using PhoneGapSharpCore;
using QuestNotesCommon.Extend;
using PhoneGapSharpCore.Document;
using QuestNotesCommon.Manager;

namespace QuestNotesClientHtml.View
{
    public class AudioClientView : HtmlControlBase
    {
        private HtmlElement container;

        public AudioClientView()
        {
            InitializeComponent();
        }

        public event EventHandler<EventArgs<string>> MediaError;

        /// <summary>
        /// The id is forwarded unchanged as the event value; with no subscriber the call does
        /// nothing.
        /// </summary>
        [ScriptCallable(typeof(ScriptCaller<AudioClientView, string>))]
        public void OnMediaError(string id) {
            if (MediaError != null)
                MediaError(this, new EventArgs<string>(id));
        }

        public event EventHandler<EventArgs<string>> MediaLoaded;

        [ScriptCallable(typeof(ScriptCaller<AudioClientView, string>))]
        public void OnMediaLoaded(string id) {
            if (MediaLoaded != null)
                MediaLoaded(this, new EventArgs<string>(id));
        }

        public event EventHandler<EventArgs<string>> MediaEnded;

        [ScriptCallable(typeof(ScriptCaller<AudioClientView, string>))]
        public void OnMediaEnded(string id) {
            if (MediaEnded != null)
                MediaEnded(this, new EventArgs<string>(id));
        }

        /// <summary>
        /// Volume is passed through as given; no range is checked here.
        /// </summary>
        public void Create(string id, string src, double volume) {
            Invoke("create", id, src, volume);
        }

        public void Play(string id) {
            Invoke("play", id);
        }

        public void Pause(string id)
        {
            Invoke("pause", id);
        }

        public void Stop(string id)
        {
            Invoke("stop", id);
        }

        public void SetVolume(string id, double volume)
        {
            Invoke("setVolume", id, volume);
        }

        public void ClearSound(string id)
        {
            Invoke("clear", id);
        }

        private void InitializeComponent()
        {
            container = this.FindElement("container");
        }
    }
}
