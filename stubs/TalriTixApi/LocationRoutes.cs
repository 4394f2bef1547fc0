// Stand-in for the TalriTix REST backend: the company locations with their contacts, codes and certifications.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;

namespace TalriTixApi
{
    public static class LocationRoutes
    {
        public record Row(string locationKey, string companyName, string locationName);

        public static void Map(RouteGroupBuilder api, Store store)
        {
            api.MapGet("/location", (HttpRequest request) =>
            {
                string codeKey = ApiServer.Query(request, "CodeKey"), text = ApiServer.Query(request, "SearchText");
                return Reply.Json(new
                {
                    locations = store.List("locations").Where(l => string.IsNullOrEmpty(codeKey) || l["codeKeys"].Values<string>().Contains(codeKey))
                        .Select(l => ForList(store, l)).Where(l => ApiServer.Has(l.companyName + " " + l.locationName, text)).OrderBy(l => l.companyName).ThenBy(l => l.locationName),
                });
            });
            api.MapGet("/location/{key}", (string key) => With(store, key, l => Reply.Json(Details(store, l))));
            api.MapPatch("/location/{key}", async (HttpRequest request, string key) =>
            {
                JToken info = (await ApiServer.Body(request))["locationInformation"];
                return With(store, key, l => string.IsNullOrWhiteSpace((string)info?["name"]) ? Reply.Error(400, "A location needs a name.") : Reply.Json(Details(store, Apply(store, l, info))));
            }).Rule(4);
            api.MapDelete("/location/{key}", (string key) => With(store, key, l =>
            {
                if (store.All("locations", "companyKey", (string)l["companyKey"]).Count() == 1)
                {
                    return Reply.Error(409, "This is the company's only location: delete the company instead.");
                }
                Remove(store, l);
                return Results.Ok();
            })).Rule(4);

            api.MapGet("/location/{key}/contact", (string key) => With(store, key, l => Reply.Json(new
            {
                contacts = store.All("contacts", "locationKey", key).Select(ContactRoutes.View),
            })));
            api.MapPost("/location/{key}/contact", async (HttpRequest request, string key) =>
            {
                JObject contact = await ApiServer.Body(request);
                return With(store, key, l =>
                {
                    if (string.IsNullOrWhiteSpace((string)contact["firstName"]) || string.IsNullOrWhiteSpace((string)contact["lastName"]))
                    {
                        return Reply.Error(400, "A contact needs a first and a last name.");
                    }
                    CatalogueRoutes.Pick(store, contact, "role", "roles", "roleKey");
                    contact["contactKey"] = store.NewKey();
                    contact["locationKey"] = key;
                    store.List("contacts").Add(contact);
                    return Reply.Json(ContactRoutes.View(contact));
                });
            }).Rule(6);

            // Batch calls take {"keys": [...]}, apply each key that fits and answer the location's codes.
            api.MapPost("/location/{key}/code/batchPost", async (HttpRequest request, string key) =>
            {
                JToken keys = (await ApiServer.Body(request))["keys"];
                return With(store, key, l =>
                {
                    foreach (string codeKey in ApiServer.Array(keys).Values<string>())
                    {
                        AddCode(store, l, codeKey);
                    }
                    return Reply.Json(new { codes = CodeRoutes.Codes(store, l["codeKeys"].Values<string>()) });
                });
            }).RuleOrManager(store, 10);
            api.MapDelete("/location/{key}/code/batchDelete", async (HttpRequest request, string key) =>
            {
                var keys = ApiServer.Array((await ApiServer.Body(request))["keys"]).Values<string>().ToList();
                return With(store, key, l =>
                {
                    l["codeKeys"] = new JArray(l["codeKeys"].Values<string>().Where(k => !keys.Contains(k)));
                    return Reply.Json(new { codes = CodeRoutes.Codes(store, l["codeKeys"].Values<string>()) });
                });
            }).RuleOrManager(store, 10);
            api.MapPost("/location/{key}/code/{codeKey}", (string key, string codeKey) => With(store, key, l => AddCode(store, l, codeKey)
                ? Reply.Json(CodeRoutes.Codes(store, new[] { codeKey }).First())
                : Reply.NotFound("code"))).RuleOrManager(store, 10);
            api.MapDelete("/location/{key}/code/{codeKey}", (string key, string codeKey) => With(store, key, l =>
            {
                JToken held = l["codeKeys"].FirstOrDefault(k => (string)k == codeKey);
                held?.Remove();
                return held == null ? Reply.NotFound("code at this location") : Results.Ok();
            })).RuleOrManager(store, 10);

            api.MapGet("/location/{key}/locationCertification", (string key) => With(store, key, l => Reply.Json(new
            {
                locationCertifications = l["locationCertifications"].Select(c => Certification(store, c)),
            })));
            api.MapPost("/location/{key}/locationCertification", async (HttpRequest request, string key) =>
            {
                JObject body = await ApiServer.Body(request);
                return With(store, key, l =>
                {
                    string certificationKey = (string)body.SelectToken("certification.certificationKey");
                    if (store.Find("certifications", "certificationKey", certificationKey) == null)
                    {
                        return Reply.NotFound("certification");
                    }
                    if (l["locationCertifications"].Any(c => (string)c["certificationKey"] == certificationKey))
                    {
                        return Reply.Error(409, "The location already holds this certification.");
                    }
                    var held = new JObject { ["locationCertificationKey"] = store.NewKey(), ["certificationKey"] = certificationKey, ["number"] = body["number"], ["expiration"] = body["expiration"], ["agency"] = body["agency"] };
                    ((JArray)l["locationCertifications"]).Add(held);
                    return Reply.Json(Certification(store, held));
                });
            }).RuleOrManager(store, 9);
            api.MapPatch("/location/{key}/locationCertification/{certKey}", async (HttpRequest request, string key, string certKey) =>
            {
                JObject body = await ApiServer.Body(request);
                return With(store, key, l =>
                {
                    var held = (JObject)l["locationCertifications"].FirstOrDefault(c => (string)c["locationCertificationKey"] == certKey);
                    if (held == null)
                    {
                        return Reply.NotFound("certification at this location");
                    }
                    held["certificationKey"] = (string)body.SelectToken("certification.certificationKey") ?? (string)held["certificationKey"];
                    return Reply.Json(Certification(store, ApiServer.Patch(held, body, "locationCertificationKey", "certification", "selected")));
                });
            }).RuleOrManager(store, 9);
            api.MapDelete("/location/{key}/locationCertification/{certKey}", (string key, string certKey) => With(store, key, l =>
            {
                JToken held = l["locationCertifications"].FirstOrDefault(c => (string)c["locationCertificationKey"] == certKey);
                held?.Remove();
                return held == null ? Reply.NotFound("certification at this location") : Results.Ok();
            })).RuleOrManager(store, 9);
        }

        // Codes and certifications: for users with the rule and for the location's manager (as User.HasOrManages in Core).
        static RouteHandlerBuilder RuleOrManager(this RouteHandlerBuilder route, Store store, int rule)
        {
            return route.AddEndpointFilter(async (context, next) =>
            {
                JObject user = ApiServer.User(context.HttpContext), location = store.Find("locations", "locationKey", (string)context.HttpContext.GetRouteValue("key"));
                return user["rules"].Values<int>().Contains(rule) || (location != null && (string)location["managerKey"] == (string)user["userKey"])
                    ? await next(context)
                    : Reply.Error(403, "Your user is not allowed to do this.");
            });
        }

        // Runs the call on the location, or answers 404.
        static IResult With(Store store, string key, Func<JObject, IResult> call)
        {
            JObject location = store.Find("locations", "locationKey", key);
            return location == null ? Reply.NotFound("location") : call(location);
        }

        static bool AddCode(Store store, JObject location, string codeKey)
        {
            if (store.Find("codes", "codeKey", codeKey) == null)
            {
                return false;
            }
            if (!location["codeKeys"].Values<string>().Contains(codeKey))
            {
                ((JArray)location["codeKeys"]).Add(codeKey);
            }
            return true;
        }

        static JObject Certification(Store store, JToken held)
        {
            var answer = (JObject)held.DeepClone();
            answer["certification"] = store.Find("certifications", "certificationKey", (string)answer["certificationKey"]);
            answer.Remove("certificationKey");
            return answer;
        }

        public static Row ForList(Store store, JToken location)
        {
            return new Row((string)location["locationKey"], (string)store.Find("companies", "companyKey", (string)location["companyKey"])["name"], (string)location["name"]);
        }

        // A location with its company, contacts, codes and certifications (CompanyLocationDetails).
        public static JObject Details(Store store, JObject location)
        {
            var info = (JObject)location.DeepClone();
            info["userLocationManager"] = JObject.FromObject(CatalogueRoutes.Manager(store.Find("users", "userKey", (string)location["managerKey"])));
            foreach (string stored in new[] { "companyKey", "codeKeys", "locationCertifications", "managerKey" })
            {
                info.Remove(stored);
            }
            return new JObject
            {
                ["companyInformation"] = CompanyRoutes.Info(store, store.Find("companies", "companyKey", (string)location["companyKey"])),
                ["locationInformation"] = info,
                ["contacts"] = new JArray(store.All("contacts", "locationKey", (string)location["locationKey"]).Select(ContactRoutes.View)),
                ["codes"] = new JArray(CodeRoutes.Codes(store, location["codeKeys"].Values<string>())),
                ["locationCertifications"] = new JArray(location["locationCertifications"].Select(c => Certification(store, c))),
            };
        }

        // Stores a new location of the company from the locationInformation of a CompanyLocationDetails.
        public static JObject Add(Store store, string companyKey, JToken info)
        {
            var location = new JObject { ["locationKey"] = store.NewKey(), ["companyKey"] = companyKey, ["codeKeys"] = new JArray(), ["locationCertifications"] = new JArray() };
            store.List("locations").Add(Apply(store, location, info));
            return location;
        }

        static JObject Apply(Store store, JObject location, JToken info)
        {
            CatalogueRoutes.Pick(store, info as JObject, "internalOffice", "internalOffices", "internalOfficeKey");
            CatalogueRoutes.Pick(store, info as JObject, "sharedOffices", "internalOffices", "internalOfficeKey");
            foreach (string field in new[] { "name", "phone", "fax", "isPublic", "duns", "physicalAddress", "internalOffice", "sharedOffices" })
            {
                location[field] = info[field]?.DeepClone() ?? location[field];
            }
            location["managerKey"] = info.SelectToken("userLocationManager.userKey")?.DeepClone() ?? location["managerKey"];
            return location;
        }

        // Takes the location out of the store with its contacts, invitations and group memberships.
        public static void Remove(Store store, JObject location)
        {
            string key = (string)location["locationKey"];
            foreach (JToken gone in store.All("contacts", "locationKey", key).Concat(store.All("invitations", "locationKey", key)).ToList())
            {
                gone.Remove();
            }
            foreach (JToken member in store.List("companyGroups").SelectMany(g => g["locationKeys"]).Where(k => (string)k == key).ToList())
            {
                member.Remove();
            }
            location.Remove();
        }
    }
}
