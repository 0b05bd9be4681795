/*
 * Splits a line of log text into typed fragments: plain text, links, icons, face markers, detail
 * references and dice results. ParseFragment tests the pattern kinds in a fixed priority order and
 * handles only the first kind that matches anywhere in the text. RetrieveMatchs then cuts the text
 * around that kind's first hit, turns the hit into a fragment through a callback from the matching
 * CreateFragmentWith method, and parses the text on both sides recursively. Text with no
 * recognized token becomes a single TextFragment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using QuestNotesCommon.Utility;

namespace QuestNotesCommon.Model.View.Log
{
    public class TextParser
    {
        /// <summary>
        /// The optional surrounding brackets fall inside the match and so drop out of the output,
        /// while the url group holds just the address.
        /// </summary>
        private static readonly Regex UrlRegex = new Regex(@"\[?(?<url>http(s)?://([\w+?\.\w+])+([a-zA-Z0-9\~\!\@\#\$\%\^\&amp;\*_\-\=\+\\\/\?\.\:\;\'\,]*)?)\]?", RegexOptions.IgnoreCase);
        /// <summary>
        /// Not anchored, so it would also match the "item:..." tail of an icon token; IconRegex is
        /// therefore tried before this one.
        /// </summary>
        private static readonly Regex DetailRegex = new Regex(@"\[?(?<type>character|skill|item):(?<id>[@a-zA-Z0-9:\-]*)\]?", RegexOptions.IgnoreCase);
        private static readonly Regex IconRegex = new Regex(@"\[?icon:(?<type>character|skill|item|effect|condition|action|check|will|license):(?<id>[@a-zA-Z0-9:\-]*)\]?", RegexOptions.IgnoreCase);
        /// <summary>
        /// The value group is a comma-separated list of die results and revision an optional signed
        /// modifier, as in "dice:[3,5]+2".
        /// </summary>
        private static readonly Regex DiceRegex = new Regex(@"\[?dice:\[(?<value>[0-9,]*)\](?<revision>[-\+]?[0-9]*)?\]?", RegexOptions.IgnoreCase);
        /// <summary>
        /// Unlike the other patterns, the brackets are required here.
        /// </summary>
        public static readonly Regex FaceRegex = new Regex(@"\[face:(?<id>[a-zA-Z0-9]*)\]", RegexOptions.IgnoreCase);

        /// <summary>
        /// When false, dice tokens are not recognized and stay inside plain text fragments.
        /// </summary>
        private bool _isEnableDice = true;

        public TextParser(bool isEnableDice = true)
        {
            _isEnableDice = isEnableDice;
        }

        /// <summary>
        /// Also used for the text to the right of each match, so a whole line is parsed through
        /// repeated calls.
        /// </summary>
        public FragmentCollection Parse(string originalText)
        {
            return new FragmentCollection(this.ParseFragment(originalText));
        }

        /// <summary>
        /// Iterator whose body runs as the result is enumerated. The first occurrence of the
        /// winning kind splits the text, and all other tokens are found by recursion on the pieces.
        /// Empty input yields one TextFragment with empty text, and null input makes Regex.Match
        /// throw.
        /// </summary>
        private IEnumerable<TextFragment> ParseFragment(string originalText)
        {
            var urlMatch = UrlRegex.Match(originalText);
            if (urlMatch.Success)
            {
                foreach (var item in this.CreateFragmentWithUrl(originalText, urlMatch))
                {
                    yield return item;
                }
            }
            else
            {
                var iconMatch = IconRegex.Match(originalText);
                if (iconMatch.Success)
                {
                    foreach (var item in this.CreateFragmentWithIcon(originalText, iconMatch))
                    {
                        yield return item;
                    }
                }
                else
                {
                    var faceMatch = FaceRegex.Match(originalText);
                    if (faceMatch.Success)
                    {
                        foreach (var item in this.CreateFragmentWithFace(originalText, faceMatch))
                        {
                            yield return item;
                        }
                    }
                    else
                    {
                        var detailMatch = DetailRegex.Match(originalText);
                        if (detailMatch.Success)
                        {
                            foreach (var item in this.CreateFragmentWithDetail(originalText, detailMatch))
                            {
                                yield return item;
                            }
                        }
                        else
                        {
                            if (this._isEnableDice)
                            {
                                var diceMatch = DiceRegex.Match(originalText);
                                if (diceMatch.Success)
                                {
                                    foreach (var item in this.CreateFragmentWithDice(originalText, diceMatch))
                                    {
                                        yield return item;
                                    }
                                    // Needed because the plain fragment below would otherwise also
                                    // be emitted, repeating the whole text after the dice pieces.
                                    yield break;
                                }
                            }
                            // Reached only when no enabled pattern matched anywhere in the text.
                            yield return new TextFragment()
                            {
                                Text = originalText,
                            };
                        }
                    }
                }
            }
        }

        private IEnumerable<TextFragment> CreateFragmentWithDice(string originalText, Match match)
        {
            foreach (var item in this.RetrieveMatchs(originalText, match, p =>
                {
                    var dice = new DicessData();
                    if (!String.IsNullOrEmpty(p.Groups["value"].Value))
                    {
                        // Empty entries are dropped, so "[3,,5]" gives [3,5]. int.Parse throws on
                        // a number too large for int.
                        var values = p.Groups["value"].Value.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(p2 => int.Parse(p2)).ToList();
                        dice.HitDices = values;
                    }
                    else
                    {
                        dice.HitDices = new List<int>();
                    }
                    // For "dice:[]" both groups are empty, giving an empty list and HitValue 0.
                    if (!String.IsNullOrEmpty(p.Groups["revision"].Value))
                    {
                        int revision;
                        // A lone "-" or "+" fails TryParse and leaves revision at 0.
                        int.TryParse(p.Groups["revision"].Value, out revision);
                        // For "dice:[3,5]+2": HitDices is [3,5] and HitValue is 3 + 5 + 2 = 10.
                        dice.HitValue = dice.HitDices.Sum() + revision;
                    }
                    else
                    {
                        dice.HitValue = dice.HitDices.Sum();
                    }
                    return new DiceFragment()
                    {
                        DicesData = dice
                    };
                }))
            {
                yield return item;
            }
        }

        private IEnumerable<TextFragment> CreateFragmentWithUrl(string originalText, Match urlMatch)
        {
            foreach (var item in this.RetrieveMatchs(originalText, urlMatch, p =>
                {
                    var url = p.Groups["url"].Value;
                    // If no Uri can be built, the else branch keeps the whole match, brackets
                    // included, as plain text.
                    var uri = UriUtility.CreateOrDefault(url);
                    if (uri != null)
                    {
                        // Text shows the address as written, while Url holds the form that
                        // UriUtility produces from the Uri.
                        return new LinkFragment()
                        {
                            Text = url,
                            Url = UriUtility.ToUrlString(uri)
                        };
                    }
                    else
                    {
                        return new TextFragment()
                        {
                            Text = p.Value
                        };
                    }
                }))
            {
                yield return item;
            }
        }

        private IEnumerable<TextFragment> CreateFragmentWithDetail(string originalText, Match detailMatch)
        {
            // Type keeps the casing from the text, because the pattern ignores case.
            foreach (var item in this.RetrieveMatchs(originalText, detailMatch, p =>
                {
                    var type = p.Groups["type"].Value;
                    var id = p.Groups["id"].Value;
                    return new DetailFragment()
                    {
                        Type = type,
                        Id = id
                    };
                }))
            {
                yield return item;
            }
        }

        private IEnumerable<TextFragment> CreateFragmentWithFace(string originalText, Match match)
        {
            foreach (var item in this.RetrieveMatchs(originalText, match, p =>
                {
                    var id = p.Groups["id"].Value;
                    return new FaceFragment()
                    {
                        Id = id
                    };
                }))
            {
                yield return item;
            }
        }

        private IEnumerable<TextFragment> CreateFragmentWithIcon(string originalText, Match detailMatch)
        {
            // Type here can be any of the nine kinds listed in IconRegex, a wider set than the one
            // DetailRegex accepts.
            foreach (var item in this.RetrieveMatchs(originalText, detailMatch, p =>
            {
                var type = p.Groups["type"].Value;
                var id = p.Groups["id"].Value;
                return new ImageFragment()
                {
                    Type = type,
                    Id = id
                };
            }))
            {
                yield return item;
            }
        }

        /// <summary>
        /// Emits the fragments for the text before the match, then func's fragment for the match,
        /// then the fragments for the text after it. For example, "a [face:x] b" gives TextFragment
        /// "a ", FaceFragment x and TextFragment " b".
        /// </summary>
        private IEnumerable<TextFragment> RetrieveMatchs(string originalText, Match match, Func<Match, TextFragment> func)
        {
            var start = 0;
            var end = match.Index;
            // The left part can't hold this pattern or any pattern of higher priority, since those
            // found nothing earlier in the text. Lower-priority tokens may still be there, so it
            // is parsed again.
            var leftText = originalText.Substring(start, end);
            if (!String.IsNullOrEmpty(leftText))
            {
                foreach (var item in this.ParseFragment(leftText))
                {
                    yield return item;
                }
            }
            yield return func(match);
            // The right part may hold further tokens of any kind, so it goes through the full
            // Parse.
            var rightText = originalText.Substring(match.Index + match.Length);
            if (!String.IsNullOrEmpty(rightText))
            {
                foreach (var item in this.Parse(rightText))
                {
                    yield return item;
                }
            }
        }
    }
}
