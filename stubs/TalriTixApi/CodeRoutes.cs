// Stand-in for the TalriTix REST backend: the trade codes, of the catalogue, a project or a location.
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;

namespace TalriTixApi
{
    public static class CodeRoutes
    {
        public static void Map(RouteGroupBuilder api, Store store)
        {
            // Project codes P and location codes L: neither gives the catalogue, one gives its codes;
            // GetSet=Complement with L alone gives the catalogue without L; with both, Intersection, MinusPL (P-L) or MinusLP (L-P).
            api.MapGet("/code", (HttpRequest request) =>
            {
                string projectKey = ApiServer.Query(request, "ProjectKey"), locationKey = ApiServer.Query(request, "LocationKey"), getSet = ApiServer.Query(request, "GetSet");
                JObject project = string.IsNullOrEmpty(projectKey) ? null : store.Find("projects", "projectKey", projectKey);
                JObject location = string.IsNullOrEmpty(locationKey) ? null : store.Find("locations", "locationKey", locationKey);
                if (project == null && !string.IsNullOrEmpty(projectKey))
                {
                    return Reply.NotFound("project");
                }
                if (location == null && !string.IsNullOrEmpty(locationKey))
                {
                    return Reply.NotFound("location");
                }
                var all = store.List("codes").Select(c => (string)c["codeKey"]).ToList();
                var p = project?["codeKeys"].Values<string>().ToList();
                var l = location?["codeKeys"].Values<string>().ToList();
                IEnumerable<string> keys;
                if (p == null)
                {
                    keys = l == null ? all : getSet == "Complement" ? all.Except(l) : l;
                }
                else if (l == null)
                {
                    keys = p;
                }
                else
                {
                    switch (getSet)
                    {
                        case "Intersection": keys = p.Intersect(l); break;
                        case "MinusPL": keys = p.Except(l); break;
                        case "MinusLP": keys = l.Except(p); break;
                        default: return Reply.Error(400, "With a project and a location, GetSet must be Intersection, MinusPL or MinusLP.");
                    }
                }
                return Reply.Json(new { codes = Codes(store, keys, project, location) });
            });
        }

        // The codes of the keys, in code order; for a project and a location, "stats" is the location's invitation status for the code.
        public static IEnumerable<JObject> Codes(Store store, IEnumerable<string> keys, JObject project = null, JObject location = null)
        {
            JObject invitation = project == null || location == null ? null
                : store.All("invitations", "projectKey", (string)project["projectKey"]).FirstOrDefault(i => (string)i["locationKey"] == (string)location["locationKey"]);
            return keys.Select(k => store.Find("codes", "codeKey", k)).Where(c => c != null).OrderBy(c => (string)c["code"]).Select(c =>
            {
                var code = (JObject)c.DeepClone();
                JToken detail = invitation?["details"].FirstOrDefault(d => (string)d["codeKey"] == (string)c["codeKey"]);
                code["stats"] = detail == null ? string.Empty : (string)store.Find("invitationStatuses", "invitationStatusKey", (string)detail["statusKey"])["name"];
                return code;
            });
        }
    }
}
