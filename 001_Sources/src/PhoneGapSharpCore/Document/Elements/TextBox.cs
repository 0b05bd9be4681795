/*
 * Forwards keydown and keyup from a page text input to .NET events, with the key code carried in
 * KeyEventArgs. OnKeyDown records whether the code is the IME composition code 229 and swallows
 * that key. OnKeyUp then drops its event while that flag is set, so keys pressed during IME input
 * raise neither event. Script generation always registers both key handlers, passing e.keyCode
 * through KeyEventArgSelector.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using PhoneGapSharpCore.Utility;
using PhoneGapSharpCore.Document;

namespace PhoneGapSharpCore.Document.Elements
{
    public static class KeyCode
    {
        /// <summary>
        /// Public static fields, not constants, so code elsewhere can reassign them.
        /// </summary>
        public static int Enter = 13;
        /// <summary>
        /// Googleime基本入力(日本語)
        /// </summary>
        public static int ImeInput = 229;
    }

    public class KeyEventArgs : HtmlElementEventArgs
    {
        public int KeyCode { get; set; }

        public KeyEventArgs(int keyCode)
        {
            this.KeyCode = keyCode;
        }
    }

    public class TextBox : HtmlElement
    {

        public event EventHandler<KeyEventArgs> KeyDown;

        bool _isOnImeInputing = false;

        [ScriptCallable(typeof(ScriptCaller<TextBox, int>))]
        public void OnKeyDown(int keyCode)
        {
            // Negative codes are ignored and leave the IME flag as it was.
            if (keyCode < 0)
            {
                return;
            }
            // This flag decides the next OnKeyUp; any non-229 key down clears it.
            _isOnImeInputing = keyCode == KeyCode.ImeInput;
            if (_isOnImeInputing)
            {
                return;
            }

            if (IsEnabled && KeyDown != null)
            {
                TaskContext.RunOnContext(() => KeyDown(this, new KeyEventArgs(keyCode)));
            }
        }


        public event EventHandler<KeyEventArgs> KeyUp;

        [ScriptCallable(typeof(ScriptCaller<TextBox, int>))]
        public void OnKeyUp(int keyCode)
        {
            if (_isOnImeInputing)
            {
                return;
            }
            if (IsEnabled && KeyUp != null)
            {
                TaskContext.RunOnContext(() => KeyUp(this, new KeyEventArgs(keyCode)));
            }
        }

        /// <summary>
        /// フォーカスを外し、Web側の入力値の反映(OnPropertyChanged)が届くのを少し待つ
        /// </summary>
        public Task DelayBlur()
        {
            Blur();
            // Gives the page 100 ms after Blur for its input-value update to arrive; the task does
            // not wait for the update itself.
            return Task.Delay(100);
        }

        public override bool IsRefreshable
        {
            get
            {
                return false;
            }
        }

        const string KeyEventArgSelector = "function(e){return e.keyCode;}";

        public override IEnumerable<EventStript> GetEventHandlerScript()
        {
            var result = new List<EventStript>();
            var baseScripts = base.GetEventHandlerScript();
            result.AddRange(baseScripts);
            // Both handlers are added whether or not KeyDown or KeyUp has subscribers, so
            // OnKeyDown can update the IME flag even when nobody listens.
            result.Add(GetEventScript(this.Parent.Id, "keydown", "OnKeyDown", KeyEventArgSelector));
            result.Add(GetEventScript(this.Parent.Id, "keyup", "OnKeyUp", KeyEventArgSelector));
            return result;
        }


        protected override string ScriptName
        {
            get { return "textinput"; }
        }
    }
}
