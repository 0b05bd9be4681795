/*
 * Turns a control's HTML template into final markup. Parse runs a fixed pipeline. It prefixes CSS
 * references to template ids and scopes style rules to the control, then substitutes injection
 * values. Next it loads the text as XML to replace control tags with containers, prefix id and for
 * attributes, rewrite data-bind-source expressions and apply element state. Finally it fills the
 * $id, call, @style and $event; placeholders and encodes the result. Binding paths found along the
 * way are added to control.BindPath, so Parse both produces text and changes the control's state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using PhoneGapSharpCore.Extend;
using PhoneGapSharpCore.Utility;

namespace PhoneGapSharpCore.Document
{
    public class HtmlParser
    {
        private const string ParentText = "parent.";
        private const string ForeachText = "foreach:";
        private const string SourceAttributeName = "data-bind-source";
        private const string ControlIdAttributeName = "data-control-id";

        public string Parse(string text, HtmlControlBase control, Dictionary<string, HtmlElement> elements)
        {
            var result = ReplaceGlobalId(text, control);
            result = ReplaceCss(result, control);
            // Longest keys go first so that a key which is a prefix of another, such as title and
            // titleText, does not consume part of the longer placeholder.
            foreach (var p in control.InjectionDictionary.OrderByDescending(p => p.Key.Length))
            {
                result = result.Replace("@" + p.Key, p.Value);
            }
            // The XML pass runs after injection, so injected markup also gets its ids prefixed and
            // its bindings rewritten.
            result = ParseAsXmlDocument(result, control);
            result = result.Replace("$id", control.Id);
            // The control id and a dot are prepended to the first argument of every call, so
            // PhoneGapSharp.call("Save") becomes PhoneGapSharp.call("ctl1."+"Save").
            result = result.Replace("PhoneGapSharp.call(", string.Format("PhoneGapSharp.call(\"{0}.\"+", control.Id));
            result = result.Replace("@style", GetStyle(control));
            result = result.Replace("$event;", GetEventHandlerScript(control, elements));
            result = result.Replace("@@", "@");
            result = RemoveContinueSpace(result);
            return ScriptUtility.Encode(result, true);
        }

        public string RemoveSpace(string text)
        {
            // Removes every space. Bind expressions are compared after this, so "text: name" and
            // "text:name" are treated alike.
            return text.Replace(" ", "");
        }

        public string RemoveContinueSpace(string text)
        {
            // Only the space character is matched, so "a   b" becomes "a b" while tabs and line
            // breaks stay.
            var regex = new Regex("( )+");
            return regex.Replace(text, " ");
        }

        private string ParseAsXmlDocument(string text, HtmlControlBase control)
        {
            // Null or empty text yields an empty string instead of being parsed.
            if (!string.IsNullOrEmpty(text))
            {
                var document = EscapedXmlUtility.Parse(text);
                // The marker goes on the first top-level element, so the template needs a root
                // element.
                document.Elements().First()
                    .Add(new XAttribute(XName.Get(ControlIdAttributeName), control.Id));
                // Order matters. Containers are created before ids are prefixed, so a container id
                // also receives the control prefix. ParseElement runs last because it looks tags
                // up by their prefixed ids.
                ParseControlContainer(document);
                ReplaceGlobalId(control, document);
                ParseDataBindSource(control, document);
                ParseElement(control, document);
                return EscapedXmlUtility.ToParsedString(document);
            }
            return "";
        }

        private void ParseDataBindSource(HtmlControlBase control, XDocument document)
        {
            // All paths are recorded from the original expressions before any are rewritten.
            // GetParentName reads ancestor foreach attributes, which would otherwise already carry
            // root.$bind prefixes.
            var bindElements = document.Descendants().Where(p => p.Attribute(XName.Get(SourceAttributeName)) != null)
                .ToList();
            foreach (var element in bindElements)
            {
                AddBindPath(control, element);
            }
            foreach (var xElement in bindElements)
            {
                ReplaceDatabindPath(control, xElement);
                xElement.Add(new XAttribute(XName.Get(ControlIdAttributeName), control.Id));
            }
        }

        /// <summary>
        /// Ancestors come nearest first. Only those whose data-bind-source contains foreach: are
        /// kept.
        /// </summary>
        private static IEnumerable<XElement> GetParentForeachNode(XElement element)
        {
            return
                element.Ancestors()
                    .Where(
                        parentElemenet =>
                            parentElemenet.Attributes(XName.Get(SourceAttributeName)).Any(p => p.Value.Contains(ForeachText)));
        }

        private bool HasParentReferrence(string value)
        {
            return value.Contains(":$parent");
        }

        private void ReplaceDatabindPath(HtmlControlBase control, XElement element)
        {
            var attribute = element.Attribute(XName.Get(SourceAttributeName));
            var value = RemoveSpace(attribute.Value);
            var hasParentReferr = HasParentReferrence(value);

            // Bindings outside any foreach, or ones that reference $parent, are redirected to the
            // control's bind target. For example, "text: name" with bind target T1 becomes
            // "text:root.$bindT1.name". Bindings inside a foreach keep their item-relative paths
            // and only lose their spaces.
            if (GetParentForeachNode(element).Any() == false || hasParentReferr)
            {
                // With braces (greedy, from the first { to the last }), only the braced part is
                // rewritten. So "attr:{href:url}" becomes "attr:{href:root.$bindT1.url}", and the
                // key before the brace keeps its plain colon.
                var match = new Regex("{(?<value>.*)}").Match(value);
                var checkValue = ":";
                var replaceValue = ":root.";
                if (hasParentReferr)
                {
                    checkValue = ":$parent.";
                    replaceValue = ":$parent.";
                }
                // For a negated binding the ! stays in front of the inserted path, so
                // "visible:!flag" becomes "visible:!root.$bindT1.flag".
                if (attribute.Value.Contains(":!"))
                {
                    checkValue = checkValue.Replace(":", ":!");
                    replaceValue = replaceValue.Replace(":", ":!");
                }
                var append = string.Format("{0}$bind{1}.", replaceValue, control.BindTargetElementId);


                if (match.Success)
                {
                    // Replace changes every occurrence of checkValue inside the selected text, not
                    // just the first.
                    attribute.Value = value.Replace(match.Value, match.Value.Replace(checkValue, append));
                }
                else
                {
                    attribute.Value = value.Replace(checkValue, append);
                }
            }
            else
            {
                attribute.Value = value;
            }
        }

        private void AddBindPath(HtmlControlBase control, XElement element)
        {
            var parent = GetParentName(element);
            // Captures the text after a colon up to a brace, comma, equals sign or angle bracket.
            // For example, "text:name" yields name.
            var regex = new Regex("(:(?<value>[^{},=<>]+))+");
            var match = regex.Matches(element.Attribute(XName.Get(SourceAttributeName)).Value);

            foreach (Match m in match)
            {
                var value = m.Groups["value"].Value;

                // Expressions containing $id. are not recorded as bind paths.
                if (value.Contains("$id.") == false)
                {
                    var splited = value.Split(',');
                    foreach (var path in splited)
                    {
                        // $ and ! are stripped, so $parent.total and !flag are recorded as
                        // parent.total and flag.
                        var bindPath = RemoveSpace(path).Replace("$", "").Replace("!", "");
                        if (string.IsNullOrEmpty(bindPath)) continue;
                        var trueBindAddress = RemoveParentKeywordDeclare(parent, bindPath);
                        control.BindPath.Add(trueBindAddress);
                        // For example, title inside foreach:items is recorded as items.title, and
                        // AddParentPath then adds items.
                        AddParentPath(control, trueBindAddress);
                    }
                }
            }
        }

        /// <summary>
        /// Each leading "parent." climbs one foreach level. It drops the last two characters of the
        /// prefix and then everything after the previous dot, so "parent.total" under
        /// "orders.items." gives "orders.total".
        /// </summary>
        private string RemoveParentKeywordDeclare(string parent, string value)
        {
            if (value.StartsWith(ParentText))
            {
                value = value.Remove(0, ParentText.Length);
                parent = parent.Remove(parent.Length - 2);
                int index = parent.LastIndexOf(".");
                if (index == -1)
                {
                    parent = "";
                }
                else
                {
                    parent = parent.Remove(index + 1);
                }
                return RemoveParentKeywordDeclare(parent, value);
            }
            return parent + value;
        }

        private string GetParentName(XElement element)
        {
            var parent = "";
            var parents = GetParentForeachNode(element);
            // Reversed so the outermost foreach comes first. Each one contributes its path up to
            // the first comma, without $ and with a dot appended. Nested foreach:orders and
            // foreach:items therefore give "orders.items.".
            foreach (var xElement in parents.Reverse())
            {
                if (xElement != null)
                {
                    var node = xElement.Attribute(XName.Get(SourceAttributeName)).Value;
                    node = RemoveSpace(node);
                    var result = node.Remove(0, node.IndexOf(ForeachText) + ForeachText.Length).Trim();
                    var index = result.IndexOf(",");
                    if (index != -1)
                    {
                        result = result.Remove(index);
                    }
                    result += ".";
                    parent += result.Replace("$", "");
                }
            }
            return parent;
        }

        /// <summary>
        /// Adds every dotted prefix of the path, so a.b.c adds a and a.b. The caller adds the full
        /// path.
        /// </summary>
        private static void AddParentPath(HtmlControlBase control, string path)
        {
            var index = 0;
            while (true)
            {
                index = path.IndexOf(".", index);
                if (index == -1)
                {
                    break;
                }
                var result = path.Remove(index);
                control.BindPath.Add(result);
                index++;
            }
        }

        private string ReplaceCss(string text, HtmlControlBase control)
        {
            // Only the first style block is processed. Singleline lets it span lines, and the lazy
            // group stops at the first closing tag.
            var scriptRegex = new Regex("<style>(?<style>.*?)</style>", RegexOptions.Singleline);
            var match = scriptRegex.Match(text);
            if (match.Success)
            {
                string style = match.Groups["style"].Value;
                var doc = new CssDocument();
                doc.Load(style);
                ReplaceSelector(doc, control);
                ReplaceSetting(doc);
                return text.Replace(match.Value, doc.ToString());
            }
            return text;
        }

        public void ReplaceSetting(CssDocument document)
        {
            // Each rule's selector gets at most one substitution: the first dictionary key it
            // contains, in enumeration order. Property names are swapped only on an exact key
            // match.
            var keys = Setting.Instance.CssDictionary.Select(p => p.Key);
            RecurranceChange(document.Elements, p =>
            {
                var matchKey = keys.Where(key => p.Selector.Contains(key)).FirstOrDefault();
                if (matchKey != null)
                {
                    p.Selector = p.Selector.Replace(matchKey, Setting.Instance.CssDictionary[matchKey]);
                }
                foreach (var t in p.Properties)
                {
                    if (Setting.Instance.CssDictionary.ContainsKey(t.Key))
                    {
                        t.Key = Setting.Instance.CssDictionary[t.Key];
                    }
                }
            });
        }

        private void ReplaceSelector(CssDocument document, HtmlControlBase control)
        {

            RecurranceChange(document.Elements, p =>
            {
                // Other selectors are scoped under the control, so .title becomes #ctl1 .title.
                // Selectors starting with # were already prefixed by the string ReplaceGlobalId.
                // Rules starting with @ are left as they are, but their nested rules are still
                // visited.
                if (p.Selector.StartsWith("#") == false && p.Selector.StartsWith("@") == false)
                {
                    p.Selector = string.Format("#{0} ", control.Id) + p.Selector;
                }
            });
        }

        /// <summary>
        /// Depth-first: each rule is handled before its nested rules.
        /// </summary>
        public void RecurranceChange(IEnumerable<CssElement> elements, Action<CssElement> action)
        {
            foreach (var element in elements)
            {
                action(element);
                RecurranceChange(element.Elements, action);
            }
        }

        private static void ParseElement(HtmlControlBase control, XDocument document)
        {
            foreach (var element in control.HtmlElementDictionary)
            {
                // The tag is found by the control id plus the dictionary key, which matches only
                // after ids were prefixed. Keys without a tag are skipped.
                var tag =
                    document.Descendants().Where(p => p.GetId() == control.Id + element.Key).FirstOrDefault();
                if (tag != null)
                {
                    var htmlElement = element.Value;
                    var source = tag.Attribute(XName.Get(SourceAttributeName));
                    if (htmlElement is Elements.ListView && source != null && source.Value.Contains(ForeachText))
                    {
                        ((Elements.ListView)htmlElement).ItemSourcePath = Regex.Match(source.Value, @"foreach:(?:root\.\$bind\w+\.)?([\w.]+)").Groups[1].Value;
                    }
                    foreach (var attribute in htmlElement.Attributes)
                    {
                        SetAttributeValue(tag, attribute.Key, attribute.Value);
                    }
                    if (!string.IsNullOrEmpty(htmlElement.Value))
                    {
                        SetAttributeValue(tag, "value", htmlElement.Value);
                    }
                    if (!string.IsNullOrEmpty(htmlElement.Html))
                    {
                        try
                        {
                            var html = htmlElement.Html;
                            // Plain text is wrapped in a div so it parses as one element. If
                            // parsing throws, RemoveNodes is never reached and the tag keeps its
                            // old content.
                            if (!html.StartsWith("<"))
                            {
                                html = string.Format("<div>{0}</div>", html);
                            }
                            var parsedElement = XElement.Parse(html);
                            tag.RemoveNodes();
                            tag.Add(parsedElement);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        // Text is used only when Html is empty. Setting Value replaces all child
                        // nodes with a single text node.
                        if (!string.IsNullOrEmpty(htmlElement.Text))
                        {
                            tag.Value = htmlElement.Text;
                        }
                    }


                }
            }
        }

        /// <summary>
        /// Overwrites an existing attribute or adds it, so the tag never holds the key twice.
        /// </summary>
        private static void SetAttributeValue(XElement xElement, string key, string value)
        {
            var attribute = xElement.Attributes(XName.Get(key)).FirstOrDefault();
            if (attribute != null)
            {
                attribute.Value = value;
            }
            else
            {
                xElement.Add(new XAttribute(XName.Get(key), value));
            }
        }

        private string GetEventHandlerScript(HtmlControlBase control, Dictionary<string, HtmlElement> elements)
        {
            // Concatenates every element's scripts in dictionary order, with nothing between them.
            var scripts = elements.SelectMany(p => p.Value.GetEventHandlerScript());
            var builder = new StringBuilder();
            foreach (var eventStript in scripts)
            {
                builder.Append(eventStript.EventScript);
            }
            return builder.ToString();
        }

        private string GetStyle(HtmlControlBase control)
        {
            // Declarations are appended in a fixed order. IsStretch adds height:100% after any
            // explicit height, so the later one takes effect in CSS.
            var style = new StringBuilder();
            if (control.Opacity != null)
            {
                // The invariant culture keeps 0.5 written as 0.5 rather than with a comma.
                style.Append(string.Format(CultureInfo.InvariantCulture, "opacity:{0};", control.Opacity.Value));
            }
            if (control.Visibility != Visibility.Visible)
            {
                style.Append(control.Visibility.ToStyleText());
            }
            if (control.Height != null)
            {
                style.Append(string.Format("height:{0};", control.Height.Value.ToPixelText()));
            }
            if (control.Width != null)
            {
                style.Append(string.Format("width:{0};", control.Width.Value.ToPixelText()));
            }
            if (control.IsStretch)
            {
                style.Append("height:100%;");
            }
            return style.ToString();
        }

        private static void ParseControlContainer(XDocument document)
        {
            // Each pass replaces the first remaining control tag with a div whose id is
            // "container" plus the control's id, copying only style and class. The control's
            // children are dropped with it. The query is repeated each time because the tree
            // changes.
            while (document.Descendants().Where(p => p.Name == "control").Any())
            {
                var control = document.Descendants().Where(p => p.Name == "control").First();
                var id = control.Attribute(XName.Get("id")).Value;
                var containerId = "container" + id;
                var container = new XElement("div");
                container.Add(new XAttribute("id", containerId));
                var style = control.Attribute(XName.Get("style"));
                if (style != null)
                {
                    container.Add(new XAttribute("style", style.Value));
                }
                var clazz = control.Attribute(XName.Get("class"));
                if (clazz != null)
                {
                    container.Add(new XAttribute("class", clazz.Value));
                }
                control.AddBeforeSelf(container);
                control.Remove();
            }
        }

        private string ReplaceGlobalId(string html, HtmlControlBase control)
        {
            // Prefixes only # references whose name appears in an id attribute. With id="title"
            // and control ctl1, #title becomes #ctl1title, while #fff stays unchanged unless some
            // id is fff.
            var ids = Regex.Matches(html, "id=\"([^\"]+)\"").Select(p => p.Groups[1].Value).ToList();
            return Regex.Replace(html, @"#([\w-]+)", p => ids.Contains(p.Groups[1].Value) ? "#" + control.Id + p.Groups[1].Value : p.Value);
        }

        private static void ReplaceGlobalId(HtmlControlBase control, XDocument document)
        {
            foreach (var xAttribute in
                document.Descendants()
                    .Select(p => p.Attribute(XName.Get("id")))
                    .Where(p => p != null))
            {
                if (!string.IsNullOrEmpty(xAttribute.Value))
                {
                    // $id markers are dropped before prefixing, so id="$idname" in control ctl1
                    // becomes ctl1name.
                    xAttribute.Value = control.Id + xAttribute.Value.Replace("$id", "");
                }
            }
            foreach (var xAttribute in
                document.Descendants()
                    .Select(p => p.Attribute(XName.Get("for")))
                    .Where(p => p != null))
            {
                if (!string.IsNullOrEmpty(xAttribute.Value))
                {
                    // for attributes get the same prefix so that labels still point at the renamed
                    // inputs.
                    xAttribute.Value = control.Id + xAttribute.Value;
                }
            }
        }
    }
}
