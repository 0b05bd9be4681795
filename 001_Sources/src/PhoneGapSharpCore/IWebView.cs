/*
 * Defines what a web view host exposes: a settable root control, navigation, script invocation,
 * load and exception notifications.
 */
using PhoneGapSharpCore.Document;
using System;

namespace PhoneGapSharpCore
{
    public interface IWebView
    {
        RootHtmlControl RootControl { get; set; }

        void Navigate(string path);
        void Invoke(string script);
        void OnLoaded();
        void OnUnhandledException(Exception e);
    }
}
