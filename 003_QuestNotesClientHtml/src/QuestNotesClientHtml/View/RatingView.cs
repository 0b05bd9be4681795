/*
 * Wraps a script rating widget. Its value and read-only flag are injected into the template on
 * Loading, and afterwards they are read and written through script calls.
 */
using System.Globalization;
using PhoneGapSharpCore;
using PhoneGapSharpCore.Document;
using QuestNotesCommon.Extend;
using QuestNotesClientHtml.Manager;

namespace QuestNotesClientHtml.View
{
    public class RatingView : HtmlControlBase
    {
        double? _value;

        public RatingView()
        {
            InitializeComponent();
            IsEnabled = true;
            Loading += RatingView_Loading;
        }

        void RatingView_Loading(object sender, System.EventArgs e)
        {
            if (Value.HasValue)
            {
                // Invariant culture keeps "." as the decimal point whatever the device locale.
                InjectionDictionary.Add("value", Value.Value.ToString(CultureInfo.InvariantCulture));
            }
            else
            {
                InjectionDictionary.Add("value", "");
            }

            if (IsEnabled)
            {
                // isReadonly is injected as the inverse of IsEnabled.
                InjectionDictionary.Add("isReadonly", "false");
            }
            else
            {
                InjectionDictionary.Add("isReadonly", "true");
            }
        }

        public bool IsEnabled { get; set; }
        
        public double? Value
        {
            get
            {
                // Once loaded, the widget is queried synchronously and the cached value is
                // ignored, so this getter then never returns null.
                if (IsLoaded)
                {
                    return Invoke<double>("getValue").Result;
                }
                return _value;
            }
            set
            {
                if (IsLoaded)
                {
                    // Null is sent to the widget as 0 but cached as null.
                    if (value.HasValue == false)
                    {
                        Invoke("setValue", 0);
                    }
                    else
                    {
                        Invoke("setValue", value);
                    }
                }
                _value = value;
            }
        }

        HtmlElement rating;
        private void InitializeComponent()
        {
            rating = FindElement("rating");
        }
    }
}
