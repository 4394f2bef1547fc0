/*
 * Joins a base address and URL-encoded key=value query pairs into one address, returning the base
 * unchanged when there are no pairs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace TalriTix.Core
{
    public class URLBuilder
    {
        public string Domain { get; set; }

        public Dictionary<string, string> Parameters { get; private set; }

        public URLBuilder()
        {
            Parameters = new Dictionary<string, string>();
        }

        public string GetURL()
        {
            if (Parameters.Count == 0)
            {
                return Domain;
            }
            // Picks the separator: "?" when the base has none, nothing when it already ends in
            // "?", "&" otherwise. For example, "a?x=1" with {b: "c d"} gives "a?x=1&b=c+d".
            string separator = !Domain.Contains("?") ? "?" : (Domain.EndsWith("?") ? string.Empty : "&");
            return Domain + separator + string.Join("&", Parameters.Select(p => WebUtility.UrlEncode(p.Key) + "=" + WebUtility.UrlEncode(p.Value)));
        }
    }
}
