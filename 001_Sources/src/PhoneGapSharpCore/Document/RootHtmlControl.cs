/*
 * The top-level control, with an empty id. The constructor registers the "container" element id
 * and then calls OnLoading. LoadAsset builds one script block and one style block and sends them
 * to PhoneGapSharp.addElement for "container". The script asset is space-collapsed and encoded,
 * then followed by a call to OnAssetLoaded. The style asset gets the CSS setting substitutions but
 * no id scoping.
 */
using System.Linq;
using System.Text;
using PhoneGapSharpCore.Utility;

namespace PhoneGapSharpCore.Document
{
    public class RootHtmlControl : HtmlControlBase
    {

        public RootHtmlControl()
        {
            Id = "";
            ElementIds.Add("container");
            OnLoading();
        }

        public override string SourcePath
        {
            get { return null; }
        }

        public void LoadAsset()
        {
            var builder = new StringBuilder();
            builder.Append("<script>");
            builder.Append(ParseScript(BindManager.Instance.AssetLoader.ScriptAsset));
            // Not passed through HtmlParser.Parse, so this call is not qualified with a control
            // id.
            builder.Append("PhoneGapSharp.call(\"OnAssetLoaded\")");
            builder.Append("</script>");
            builder.Append("<style>");
            builder.Append(ParseCss(BindManager.Instance.AssetLoader.StyleAsset));
            builder.Append("</style>");
            BindManager.Instance.ScriptInvoker.Invoke("PhoneGapSharp.addElement", "container", builder.ToString());
        }

        private string ParseCss(string content)
        {
            var builder = new StringBuilder();
            var parser = new HtmlParser();
            var doc = new CssDocument();
            doc.Load(content);
            // Only ReplaceSetting is applied; selectors are not prefixed, so these rules apply
            // page-wide.
            parser.ReplaceSetting(doc);
            builder.Append(doc.ToString(false));
            return builder.ToString();
        }

        private string ParseScript(string content)
        {
            var parser = new HtmlParser();
            return ScriptUtility.Encode(parser.RemoveContinueSpace(content), true);
        }
    }
}
