// Stand-in for the TalriTix REST backend: the lookups (countries, offices, roles, statuses, groups, templates, certifications...).
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;

namespace TalriTixApi
{
    public static class CatalogueRoutes
    {
        public static void Map(RouteGroupBuilder api, Store store)
        {
            api.MapGet("/country", () => Reply.Json(new { countries = store.List("countries") }));
            api.MapGet("/country/{countryKey}/state", (string countryKey) => store.Find("countries", "countryKey", countryKey) == null
                ? Reply.NotFound("country")
                : Reply.Json(new { states = store.All("states", "countryKey", countryKey) }));
            api.MapGet("/internalOffice", () => Reply.Json(new { internalOffices = store.List("internalOffices") }));
            api.MapGet("/organization", () => Reply.Json(new { organizations = store.List("organizations") }));
            api.MapGet("/qualification", () => Reply.Json(new { qualifications = store.List("qualifications") }));
            api.MapGet("/timeZone", () => Reply.Json(new { timeZones = store.List("timeZones") }));
            api.MapGet("/contact/role", () => Reply.Json(new { roles = store.List("roles") }));
            api.MapGet("/contact/title", () => Reply.Json(new { titles = store.List("titles") }));
            api.MapGet("/invitationDetail/invitationStatus", () => Reply.Json(new { invitationStatuses = store.List("invitationStatuses") }));
            api.MapGet("/location/manager", () => Reply.Json(new { userLocationManagers = store.List("users").Select(u => Manager(u)) }));
            // Whether the user named by UserKey may act on the project or location: that user's rules answer it.
            api.MapGet("/permission", (HttpRequest request) =>
            {
                JObject user = store.Find("users", "userKey", ApiServer.Query(request, "UserKey"));
                return user == null ? Reply.NotFound("user") : Reply.Json(new { permission = user["rules"].HasValues });
            });

            api.MapGet("/certification", (HttpRequest request) =>
            {
                string locationKey = ApiServer.Query(request, "LocationKey");
                if (string.IsNullOrEmpty(locationKey))
                {
                    return Reply.Json(new { certifications = store.List("certifications") });
                }
                JObject location = store.Find("locations", "locationKey", locationKey);
                if (location == null)
                {
                    return Reply.NotFound("location");
                }
                var held = location["locationCertifications"].Select(c => (string)c["certificationKey"]).ToList();
                bool complement = ApiServer.Query(request, "GetSet") == "Complement";
                return Reply.Json(new { certifications = store.List("certifications").Where(c => held.Contains((string)c["certificationKey"]) != complement) });
            });

            api.MapGet("/companyGroup", () => Reply.Json(new { companyGroups = store.List("companyGroups").Select(Group) }));
            api.MapGet("/companyGroup/{key}", (string key) =>
            {
                JObject group = store.Find("companyGroups", "companyGroupKey", key);
                return group == null ? Reply.NotFound("company group") : Reply.Json(new[] { Group(group) });
            });
            api.MapGet("/companyGroup/{key}/locations", (string key) =>
            {
                JObject group = store.Find("companyGroups", "companyGroupKey", key);
                return group == null ? Reply.NotFound("company group") : Reply.Json(new
                {
                    locations = group["locationKeys"].Select(k => store.Find("locations", "locationKey", (string)k)).Where(l => l != null).Select(l => LocationRoutes.ForList(store, l)),
                });
            });
            api.MapPost("/companyGroup", async (HttpRequest request) =>
            {
                JObject body = await ApiServer.Body(request);
                if (string.IsNullOrWhiteSpace((string)body["name"]))
                {
                    return Reply.Error(400, "A company group needs a name.");
                }
                var group = new JObject { ["companyGroupKey"] = store.NewKey(), ["name"] = body["name"], ["locationKeys"] = new JArray() };
                store.List("companyGroups").Add(group);
                return Reply.Json(Group(group));
            });
            api.MapPatch("/companyGroup", async (HttpRequest request) =>
            {
                JObject body = await ApiServer.Body(request);
                JObject group = store.Find("companyGroups", "companyGroupKey", (string)body["companyGroupKey"]);
                if (group == null)
                {
                    return Reply.NotFound("company group");
                }
                group["name"] = body["name"] ?? group["name"];
                return Reply.Json(Group(group));
            });
            api.MapDelete("/companyGroup/{key}", (string key) =>
            {
                JObject group = store.Find("companyGroups", "companyGroupKey", key);
                group?.Remove();
                return group == null ? Reply.NotFound("company group") : Results.Ok();
            });

            api.MapGet("/communicationTemplate", () => Reply.Json(new
            {
                communicationTemplates = store.List("communicationTemplates").Select(t => new { communicationTemplateKey = t["communicationTemplateKey"], name = t["name"] }),
            }));
            api.MapGet("/communicationTemplate/{key}", (string key) =>
            {
                JObject template = store.Find("communicationTemplates", "communicationTemplateKey", key);
                return template == null ? Reply.NotFound("communication template") : Reply.Json(template);
            });
        }

        static object Group(JToken group)
        {
            return new { companyGroupKey = group["companyGroupKey"], name = group["name"] };
        }

        // What the client picked from a lookup, as the server lists it: the client's "select..." entries (key 0) or unknown keys are none.
        public static void Pick(Store store, JObject body, string field, string list, string keyName)
        {
            if (body?[field] is JArray many)
            {
                body[field] = new JArray(many.Select(p => store.Find(list, keyName, (string)p[keyName])).Where(p => p != null).Select(p => p.DeepClone()));
            }
            else if (body?[field] is JObject picked)
            {
                body[field] = store.Find(list, keyName, (string)picked[keyName])?.DeepClone();
            }
        }

        // A user as a location manager.
        public static object Manager(JToken user)
        {
            return user == null ? new object() : new { userKey = user["userKey"], username = user["username"], firstName = user["firstName"], lastName = user["lastName"], email = user["email"] };
        }
    }
}
