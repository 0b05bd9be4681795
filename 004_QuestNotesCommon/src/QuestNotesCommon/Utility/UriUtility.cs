/*
 * Rewrites resource URLs: fixed hosts are moved to https, strings become Uri objects, and
 * cache-busting query parameters are added. QueryString parses a query into a dictionary and
 * writes it back. The private GetNoCacheUrl uses it to set one parameter while keeping the others.
 */
using System;
using QuestNotesCommon.Manager;
namespace QuestNotesCommon.Utility
{
    public class QueryString : System.Collections.Generic.Dictionary<string, string>
    {
        public QueryString(string query)
        {
            // A leading ? is dropped and empty segments are skipped. Exactly two parts give an
            // unescaped, trimmed value, and anything else keeps only the key with an empty value:
            // "?a=1&b&c=x=y" yields a=1, with b and c both empty. A repeated key keeps its last
            // value.
            foreach (var param in query.TrimStart(new []{'?'}).Split(new char[]{'&'},StringSplitOptions.RemoveEmptyEntries))
            {
                var spl = param.Split(new []{'='},StringSplitOptions.RemoveEmptyEntries);
                if (spl.Length == 2)
                {
                    this[spl[0].Trim()] = UriUtility.UnescapeDataString(spl[1]).Trim();
                }
                else
                {
                    this[spl[0].Trim()] = "";
                }
            }
        }

        public string ToQueryString()
        {
            var list = new System.Collections.Generic.List<string>();
            foreach (var dict in this)
            {
                // Keys are written as stored and only values are escaped. An empty dictionary
                // still produces "?".
                list.Add(string.Format("{0}={1}", dict.Key, Uri.EscapeDataString(dict.Value)));
            }
            return "?" + string.Join("&", list.ToArray());
        }
    }

    public static class UriUtility
    {
        private static void WarnHttp(string url)
        {
            if (url != null && url.StartsWith("http://") && !UserDataManager.EditorManager.IsReadOnlyScneario)
            {
                MasterUtility.AddLog("http経由の素材参照は非推奨です。", CommandLogType.Warn);
            }
        }

        public static string ToSecureUrl(this string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return url;
            }
            // Only three fixed http hosts are rewritten, and the blob host is also mapped onto the
            // storage host; all other URLs pass through unchanged.
            url = url.Replace("http://www.scenario-hub.example", "https://www.scenario-hub.example").Replace("http://storage.scenario-hub.example", "https://storage.scenario-hub.example").Replace("http://blob.scenario-hub.example", "https://storage.scenario-hub.example");
            return url;
        }
        public static string ToNonSecureUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return url;
            }
            url = url.Replace("https://", "http://");
            return url;
        }

        public static string ToUrlString(this Uri uri)
        {
            return uri.ToString();
        }
        public static string EscapeUriString(string url)
        {
          return  Uri.EscapeUriString(url);
        }
        public static string UnescapeDataString(string url)
        {
            return Uri.UnescapeDataString(url);
        }
        public static Uri CreateOrDefault(this string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                value = ToSecureUrl(value);
                Uri uri = null;
                if (Uri.TryCreate(value, UriKind.RelativeOrAbsolute, out uri))
                {
                    return uri;
                }
            }
            return null;
        }
        public static Uri GetFingerPrintedUri(this string uri)
        {
            if (uri == null)
            {
                return null;
            }
            // The first eight characters of a new GUID make the URL differ on every call.
            var fingerPrint = System.Guid.NewGuid().ToString().Remove(8);
            return CreateOrDefault( GetNoCacheUrl(uri, fingerPrint , "fp"));
        }
        public static Uri GetNoCachUriFromLastLogin(this Uri uri)
        {
            if (uri == null)
            {
                return null;
            }
            // Using the login time keeps the parameter stable within one login, so the cache is
            // bypassed once per login. The current time is used when no login is recorded.
            DateTime dateTime = DateTime.Now;
            if (UserDataManager.DateLogin.HasValue)
            {
                dateTime = UserDataManager.DateLogin.Value;
            }
            return CreateOrDefault(GetNoCacheUrl(UriUtility.ToUrlString(uri), dateTime, "since"));
        }
        public static string GetNoCacheUrl(this string url)
        {
            DateTime dateTime = DateTime.Now;
            return GetNoCacheUrl(url, dateTime, "uncache");
        }
        private static string GetNoCacheUrl(string url, string fingerprint, string queryName)
        {
            var uri = CreateOrDefault(url);
            // Root-relative paths are returned unchanged. For a null or relative uri, the calls
            // below throw, and the catch returns the original url.
            if (url.StartsWith("/"))
            {
                return url;
            }
            try
            {
                var query = new QueryString(uri.GetComponents(UriComponents.Query, UriFormat.SafeUnescaped));
                query[queryName] = fingerprint;
                return uri.GetComponents(UriComponents.Scheme | UriComponents.Host | UriComponents.Path, UriFormat.SafeUnescaped) + query.ToQueryString();
            }
            catch (Exception) { return url; }
        }
        private static string GetNoCacheUrl(string url, DateTime dateTime, string queryName)
        {
            // The stamp runs down to hundredths of a second and uses the 12-hour hh field.
            return GetNoCacheUrl(url, dateTime.ToString("yyyyMMddhhmmssff"), queryName);
        }
    }
}
