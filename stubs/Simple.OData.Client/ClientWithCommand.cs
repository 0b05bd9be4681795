// Stands in for the Simple.OData.Client package: builds the OData query text and runs it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Simple.OData.Client
{
    internal class ClientWithCommand<T> : IClientWithCommand<T>
    {
        private readonly ODataClient _client;
        private readonly string _collection;
        private readonly List<string> _filters = new List<string>();
        private readonly List<string> _orderBy = new List<string>();
        private readonly List<string> _select = new List<string>();
        private readonly List<string> _expand = new List<string>();
        private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
        private int? _skip;
        private int? _top;

        public ClientWithCommand(ODataClient client, string collection)
        {
            _client = client;
            _collection = collection;
        }

        public IClientWithCommand<T> Filter(string filter)
        {
            if (!string.IsNullOrWhiteSpace(filter))
            {
                _filters.Add(filter);
            }
            return this;
        }

        public IClientWithCommand<T> OrderByDescending(params string[] columns)
        {
            _orderBy.AddRange(columns.Where(p => !string.IsNullOrEmpty(p)).Select(p => ToPath(p) + " desc"));
            return this;
        }

        public IClientWithCommand<T> Skip(int count)
        {
            _skip = count;
            return this;
        }

        public IClientWithCommand<T> Top(int count)
        {
            _top = count;
            return this;
        }

        public IClientWithCommand<T> Select(params string[] columns)
        {
            _select.AddRange(columns.Where(p => !string.IsNullOrEmpty(p)).Select(ToPath));
            return this;
        }

        public IClientWithCommand<T> Expand(params string[] associations)
        {
            _expand.AddRange(associations.Where(p => !string.IsNullOrEmpty(p)).Select(ToPath));
            return this;
        }

        public IClientWithCommand<T> Parameters(IDictionary<string, object> parameters)
        {
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    _parameters[parameter.Key] = parameter.Value;
                }
            }
            return this;
        }

        public string CommandText
        {
            get
            {
                var options = new List<string>();
                if (_filters.Count == 1)
                {
                    options.Add("$filter=" + Escape(_filters[0]));
                }
                else if (_filters.Count > 1)
                {
                    options.Add("$filter=" + Escape(string.Join(" and ", _filters.Select(p => "(" + p + ")"))));
                }
                if (_orderBy.Count > 0)
                {
                    options.Add("$orderby=" + Escape(string.Join(",", _orderBy)));
                }
                if (_skip.HasValue)
                {
                    options.Add("$skip=" + _skip.Value.ToString(CultureInfo.InvariantCulture));
                }
                if (_top.HasValue)
                {
                    options.Add("$top=" + _top.Value.ToString(CultureInfo.InvariantCulture));
                }
                if (_select.Count > 0)
                {
                    options.Add("$select=" + Escape(string.Join(",", _select)));
                }
                if (_expand.Count > 0)
                {
                    options.Add("$expand=" + Escape(string.Join(",", _expand)));
                }
                foreach (var parameter in _parameters)
                {
                    options.Add(Escape(parameter.Key) + "=" + Escape(FormatValue(parameter.Value)));
                }
                return options.Count == 0 ? _collection : _collection + "?" + string.Join("&", options);
            }
        }

        public IEnumerable<T> FindEntries()
        {
            return _client.GetEntries(this.CommandText).Select(p => p.ToObject<T>()).ToList();
        }

        IEnumerable<IDictionary<string, object>> IClientWithCommand.FindEntries()
        {
            return _client.GetEntries(this.CommandText).OfType<JObject>().Select(p => (IDictionary<string, object>)p.ToObject<Dictionary<string, object>>()).ToList();
        }

        public override string ToString()
        {
            return this.CommandText;
        }

        /// <summary>
        /// Writes a value as an OData literal: strings quoted, booleans in lower case, null as null.
        /// A value whose ToString already is a literal (e.g. a parameter wrapper) is written as it is.
        /// </summary>
        internal static string FormatValue(object value)
        {
            if (value == null)
            {
                return "null";
            }
            if (value is string)
            {
                return "'" + ((string)value).Replace("'", "''") + "'";
            }
            if (value is bool)
            {
                return (bool)value ? "true" : "false";
            }
            // A DateTime or DateTimeOffset goes through its invariant ToString, which gives
            // month/day/year and then the time after a space, not the ISO 8601 form that
            // Simple.OData.Client uses in its OData date-time literals.
            if (value is IFormattable)
            {
                return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
            }
            return value.ToString();
        }

        private static string ToPath(string name)
        {
            return name.Replace('.', '/');
        }

        private static string Escape(string text)
        {
            return Uri.EscapeDataString(text);
        }

        IClientWithCommand IClientWithCommand.Filter(string filter)
        {
            return Filter(filter);
        }

        IClientWithCommand IClientWithCommand.OrderByDescending(params string[] columns)
        {
            return OrderByDescending(columns);
        }

        IClientWithCommand IClientWithCommand.Skip(int count)
        {
            return Skip(count);
        }

        IClientWithCommand IClientWithCommand.Top(int count)
        {
            return Top(count);
        }

        IClientWithCommand IClientWithCommand.Select(params string[] columns)
        {
            return Select(columns);
        }

        IClientWithCommand IClientWithCommand.Expand(params string[] associations)
        {
            return Expand(associations);
        }

        IClientWithCommand IClientWithCommand.Parameters(IDictionary<string, object> parameters)
        {
            return Parameters(parameters);
        }
    }
}
