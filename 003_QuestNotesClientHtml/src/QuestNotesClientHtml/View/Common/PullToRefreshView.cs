/*
 * Wraps a script-side pull-to-refresh area: script calls OnPulled, which raises Pulled for C#
 * listeners. IsEnabled shows or hides the whole control and tells the script side to turn the
 * gesture on or off. After loading, a view that is still disabled turns the script side off as
 * well.
 */
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using PhoneGapSharpCore.Document.Elements;
using QuestNotesClientHtml.Utility;
using QuestNotesCommon.Dependency;
using System;
namespace QuestNotesClientHtml.View.Common
{

    public class PullToRefreshView : HtmlControlBase
    {

        #region Field

        private bool _isEnabled;

        private HtmlElement container;
        private HtmlElement pulling;
        private HtmlElement notPulling;
        #endregion



        public PullToRefreshView()
        {
            this.InitializeComponent();
            Loaded += PullToRefreshView_Loaded;
            // Yields false on iOS and true on every other device type, since the bool text is
            // lowercased.
            InjectionDictionary["isEnableTouch"] = (DependencyUtility.Current.GetDeviceType() != Devices.iOS).ToString().ToLower();
        }

        void PullToRefreshView_Loaded(object sender, EventArgs e)
        {
            // _isEnabled starts false, so unless IsEnabled was set to true, loading turns the
            // gesture off.
            if (!IsEnabled)
            {
                Invoke("changeEnablePullToRefresh",false);
            }
        }

        #region Event

        public event EventHandler<HtmlElementEventArgs> Pulled;

        [ScriptCallable(typeof(ScriptCaller<PullToRefreshView>))]
        public virtual void OnPulled()
        {
            if (Pulled != null)
            {
                Pulled(this, new HtmlElementEventArgs());
            }
        }
        #endregion

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                Visibility = value.ToVisible();
                this.Invoke("changeEnablePullToRefresh", value);
            }
        }



        private void InitializeComponent()
        {
            this.container = this.FindElement("container");
            this.pulling = this.FindElement("pulling");
            this.notPulling = this.FindElement("notPulling");
        } 
    }
}
