// Stands in for the Simple.OData.Client package (old IClientWithCommand API), which no registry serves here.
// Only the members QuestNotesCommon calls: For<T>, Filter, OrderByDescending, Skip, Top, Select, Expand,
// Parameters and FindEntries. It builds the OData query (the URL text) and reads the JSON feed over HTTP.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;

namespace Simple.OData.Client
{
    /// <summary>
    /// Settings of an OData client: the service root the entity sets hang from.
    /// </summary>
    public class ODataClientSettings
    {
        /// <summary>
        /// Service root URL, e.g. https://host/odata/.
        /// </summary>
        public string UrlBase { get; set; }
    }

    /// <summary>
    /// Client of one OData service.
    /// </summary>
    public class ODataClient
    {
        private static readonly HttpClient _httpClient = new HttpClient();

        public ODataClient(ODataClientSettings settings)
        {
            if (settings == null || string.IsNullOrEmpty(settings.UrlBase))
            {
                throw new ArgumentException("UrlBase is required.", "settings");
            }
            this.Settings = settings;
        }

        public ODataClientSettings Settings { get; private set; }

        /// <summary>
        /// Starts a query on the entity set named after T (or collectionName).
        /// </summary>
        public IClientWithCommand<T> For<T>(string collectionName = null)
        {
            return new ClientWithCommand<T>(this, collectionName ?? typeof(T).Name);
        }

        internal JArray GetEntries(string commandText)
        {
            var url = this.Settings.UrlBase.TrimEnd('/') + "/" + commandText;
            var server = Environment.GetEnvironmentVariable("QUESTNOTES_SERVER");
            if (!string.IsNullOrEmpty(server))
            {
                // the setting QUESTNOTES_SERVER points every request at the game-server stand-in, keeping path and query
                url = server.TrimEnd('/') + new Uri(url).PathAndQuery;
            }
            using (var request = new HttpRequestMessage(HttpMethod.Get, url))
            {
                request.Headers.Add("Accept", "application/json");
                using (var response = _httpClient.SendAsync(request).GetAwaiter().GetResult())
                {
                    response.EnsureSuccessStatusCode();
                    var text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    return ReadFeed(text);
                }
            }
        }

        /// <summary>
        /// Reads the entries of a JSON feed: OData v4 ({"value":[...]}), verbose v2/v3 ({"d":{"results":[...]}} or
        /// {"d":[...]}), or a bare array.
        /// </summary>
        internal static JArray ReadFeed(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return new JArray();
            }
            var token = JToken.Parse(text);
            if (token is JArray)
            {
                return (JArray)token;
            }
            var value = token["value"];
            if (value is JArray)
            {
                return (JArray)value;
            }
            var d = token["d"];
            if (d is JArray)
            {
                return (JArray)d;
            }
            if (d != null && d["results"] is JArray)
            {
                return (JArray)d["results"];
            }
            if (token is JObject)
            {
                return new JArray(token);
            }
            return new JArray();
        }
    }
}
