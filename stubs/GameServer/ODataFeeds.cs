// Part of the game-server stand-in (see Program.cs): the OData feeds under "/odata/", answered from the run's state
// with the query that the client's Simple.OData.Client stand-in writes: $filter (terms joined by "and":
// "Path op literal" or "contains(Path,'word')"), $orderby, $skip, $top, and the feeds' own parameters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public static class ODataFeeds
    {
        private static readonly Regex _termRegex = new Regex(
            @"contains\(([\w/]+),'((?:[^']|'')*)'\)|([\w/]+) (eq|ne|gt|ge|lt|le) ('(?:[^']|'')*'|[^ )]+)");

        /// <summary>
        /// orders values of one type (numbers, dates, texts) by value, and any other pair by their text
        /// </summary>
        private static readonly Comparer<JToken> _valueComparer = Comparer<JToken>.Create((x, y) =>
        {
            var a = x as JValue;
            var b = y as JValue;
            if (a != null && b != null && a.Value is IComparable && b.Value != null && a.Value.GetType() == b.Value.GetType())
            {
                return ((IComparable)a.Value).CompareTo(b.Value);
            }
            return string.CompareOrdinal(x == null ? null : x.ToString(), y == null ? null : y.ToString());
        });

        /// <summary>
        /// the entries of an entity set, as the feed {"value":[...]}
        /// </summary>
        public static string Query(GameState state, string entitySet, IQueryCollection query)
        {
            IEnumerable<JObject> entries;
            lock (state)
            {
                // $select and $expand are never read here, so every entry keeps every property its
                // entity serializes to, where an OData service would return only the properties
                // that $select names.
                entries = GetEntities(state, entitySet, query).Where(p => p != null).Select(p => JObject.FromObject(p)).ToList();
            }
            // Each term the pattern finds narrows the list by itself, so terms always act as if
            // joined by and. In "A eq 1 or B eq 2" both terms must hold, and a not in front of a
            // term is passed over, where an OData service would apply or and not.
            foreach (Match term in _termRegex.Matches(query["$filter"].ToString()))
            {
                entries = entries.Where(p => IsMatch(p, term)).ToList();
            }
            foreach (var order in query["$orderby"].ToString().Split(',').Where(p => p != "").Reverse())
            {
                var path = order.Split(' ')[0];
                entries = order.EndsWith(" desc") ? entries.OrderByDescending(p => Get(p, path), _valueComparer).ToList() : entries.OrderBy(p => Get(p, path), _valueComparer).ToList();
            }
            entries = entries.Skip(ReadInt(query["$skip"], 0)).Take(ReadInt(query["$top"], int.MaxValue));
            return new JObject(new JProperty("value", new JArray(entries))).ToString();
        }

        private static IEnumerable<object> GetEntities(GameState state, string entitySet, IQueryCollection query)
        {
            var characters = state.Characters.Values;
            string value = query[entitySet == "CharacterItem" ? "user" : entitySet == "CharacterBase" ? "class" : "search"];
            value = value == null ? null : value.Trim('\'');
            switch (entitySet)
            {
                case "Scenario":
                    bool isBoard = query["board"] == "true";
                    string owner = query["owner"];
                    return state.Scenarios.Values.Where(p => p.Id.StartsWith("http") == isBoard && (value == null || p.Name.Contains(value))
                        && (owner == null || p.MasterId == owner.Trim('\'')));
                case "Room":
                    return state.Boards.Values.SelectMany(p => p.Room);
                case "Review":
                    return state.Users.Values.SelectMany(p => p.Review);
                case "CharacterBase":
                    return characters.Select(p => p.CharacterBase).Where(p => value == null || p.CharacterClass.Any(c => c.ClassId == value));
                case "CharacterItem":
                    return characters.SelectMany(p => p.CharacterBase.CharacterItem).Concat(state.Users.Values.SelectMany(p => p.CharacterItem))
                        .Where(p => value == null || p.UserId == value);
                case "Class":
                    return state.Classes.Values;
                case "Skill":
                    return state.Skills.Values;
                case "Item":
                    return state.Items.Values;
                default:
                    // An entity set with no case here gives an empty feed with status 200, where
                    // an OData service answers 404 Not Found.
                    return new object[0];
            }
        }

        private static JToken Get(JObject entry, string path)
        {
            return entry.SelectToken(path.Replace('/', '.'));
        }

        private static bool IsMatch(JObject entry, Match term)
        {
            if (term.Groups[1].Success)
            {
                var text = Get(entry, term.Groups[1].Value);
                return text != null && text.ToString().Contains(term.Groups[2].Value.Replace("''", "'"));
            }
            var token = Get(entry, term.Groups[3].Value);
            var literal = term.Groups[5].Value;
            if (literal != "null" && (token == null || token.Type == JTokenType.Null))
            {
                return term.Groups[4].Value == "ne";
            }
            int comparison;
            if (literal == "null")
            {
                comparison = token == null || token.Type == JTokenType.Null ? 0 : 1;
            }
            else if (literal.StartsWith("'"))
            {
                comparison = string.CompareOrdinal(token.ToString(), literal.Substring(1, literal.Length - 2).Replace("''", "'"));
            }
            else if (literal == "true" || literal == "false")
            {
                comparison = token.Type == JTokenType.Boolean && (bool)token == (literal == "true") ? 0 : 1;
            }
            else
            {
                decimal number;
                comparison = !decimal.TryParse(token.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out number) ? 1
                    : number.CompareTo(decimal.Parse(literal, CultureInfo.InvariantCulture));
            }
            switch (term.Groups[4].Value)
            {
                case "eq":
                    return comparison == 0;
                case "ne":
                    return comparison != 0;
                case "gt":
                    return comparison > 0;
                case "ge":
                    return comparison >= 0;
                case "lt":
                    return comparison < 0;
                default:
                    return comparison <= 0;
            }
        }

        private static int ReadInt(string text, int defaultValue)
        {
            int value;
            return int.TryParse(text, out value) ? value : defaultValue;
        }
    }
}
