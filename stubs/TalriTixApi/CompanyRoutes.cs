// Stand-in for the TalriTix REST backend: the companies (each has its locations; one of them is the headquarters).
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;

namespace TalriTixApi
{
    public static class CompanyRoutes
    {
        static readonly string[] Fixed = { "companyKey", "headquarters", "locations", "headquartersKey" };

        public static void Map(RouteGroupBuilder api, Store store)
        {
            api.MapGet("/company", (HttpRequest request) => Reply.Json(new
            {
                companies = store.List("companies").Where(c => ApiServer.Has((string)c["name"], ApiServer.Query(request, "SearchText"))).OrderBy(c => (string)c["name"])
                    .Select(c => new { companyKey = c["companyKey"], companyName = c["name"], name = c["name"] }),
            }));
            // Locations that look like the one described: every criterion given must match.
            api.MapGet("/company/duplicateCompanies", (HttpRequest request) =>
            {
                var criteria = new[] { ("LocationName", "name"), ("LocationPhone", "phone"), ("LocationFax", "fax"), ("LocationPhysicalAddress1", "physicalAddress.address1"), ("LocationPhysicalCity", "physicalAddress.city"),
                    ("LocationPhysicalStateKey", "physicalAddress.state.stateKey"), ("LocationPhysicalCountryKey", "physicalAddress.country.countryKey") };
                return Reply.Json(store.List("locations").Select(l => new { l, company = store.Find("companies", "companyKey", (string)l["companyKey"]) })
                    .Where(x => ApiServer.Has((string)x.company["name"], ApiServer.Query(request, "CompanyName")) && criteria.All(c => Matches((string)x.l.SelectToken(c.Item2), ApiServer.Query(request, c.Item1), c.Item1.EndsWith("Key"))))
                    .Select(x => new { companyKey = x.company["companyKey"], name = x.company["name"], locationName = x.l["name"] }));
            });
            api.MapPost("/company/createWithLocation", async (HttpRequest request) =>
            {
                JObject body = await ApiServer.Body(request);
                string name = ((string)body.SelectToken("companyInformation.name"))?.Trim();
                if (string.IsNullOrEmpty(name) || string.IsNullOrWhiteSpace((string)body.SelectToken("locationInformation.name")))
                {
                    return Reply.Error(400, "The company and its location need a name.");
                }
                if (store.List("companies").Any(c => string.Equals((string)c["name"], name, System.StringComparison.OrdinalIgnoreCase)))
                {
                    return Reply.Error(409, "A company named " + name + " already exists.");
                }
                var company = ApiServer.Patch(new JObject { ["companyKey"] = store.NewKey() }, Known(store, (JObject)body["companyInformation"]), Fixed);
                store.List("companies").Add(company);
                JObject location = LocationRoutes.Add(store, (string)company["companyKey"], body["locationInformation"]);
                company["headquartersKey"] = location["locationKey"];
                return Reply.Json(LocationRoutes.Details(store, location));
            }).Rule(1);
            api.MapGet("/company/{key}", (string key) =>
            {
                JObject company = store.Find("companies", "companyKey", key);
                return company == null ? Reply.NotFound("company") : Reply.Json(Info(store, company));
            });
            api.MapPost("/company/{key}/location", async (HttpRequest request, string key) =>
            {
                JObject body = await ApiServer.Body(request);
                if (store.Find("companies", "companyKey", key) == null)
                {
                    return Reply.NotFound("company");
                }
                if (string.IsNullOrWhiteSpace((string)body.SelectToken("locationInformation.name")))
                {
                    return Reply.Error(400, "A location needs a name.");
                }
                return Reply.Json(LocationRoutes.Details(store, LocationRoutes.Add(store, key, body["locationInformation"])));
            }).Rule(2);
            api.MapPatch("/company/{key}", async (HttpRequest request, string key) =>
            {
                JObject body = await ApiServer.Body(request), company = store.Find("companies", "companyKey", key);
                if (company == null)
                {
                    return Reply.NotFound("company");
                }
                if (body.ContainsKey("name") && string.IsNullOrWhiteSpace((string)body["name"]))
                {
                    return Reply.Error(400, "A company needs a name.");
                }
                return Reply.Json(Info(store, ApiServer.Patch(company, Known(store, body), Fixed)));
            }).Rule(4);
            api.MapDelete("/company/{key}", (string key) =>
            {
                JObject company = store.Find("companies", "companyKey", key);
                if (company == null)
                {
                    return Reply.NotFound("company");
                }
                foreach (JObject location in store.All("locations", "companyKey", key).ToList())
                {
                    LocationRoutes.Remove(store, location);
                }
                company.Remove();
                return Results.Ok();
            }).Rule(3);
        }

        // The organization and the qualification are ones the server lists; the client's "select..." entries mean none.
        static JObject Known(Store store, JObject company)
        {
            if (company["organization"] is JValue organization && !store.List("organizations").Contains(organization, JToken.EqualityComparer))
            {
                company["organization"] = "";
            }
            CatalogueRoutes.Pick(store, company, "qualification", "qualifications", "qualificationKey");
            return company;
        }

        static bool Matches(string value, string wanted, bool exact)
        {
            return string.IsNullOrEmpty(wanted) || (exact ? value == wanted : ApiServer.Has(value, wanted));
        }

        // A company as the client sees it (CompanyInfo): with its headquarters and its locations.
        public static JObject Info(Store store, JObject company)
        {
            var locations = store.All("locations", "companyKey", (string)company["companyKey"]).Select(l => new JObject { ["locationKey"] = l["locationKey"], ["name"] = l["name"] }).ToList();
            var answer = (JObject)company.DeepClone();
            answer.Remove("headquartersKey");
            answer["headquarters"] = locations.FirstOrDefault(l => (string)l["locationKey"] == (string)company["headquartersKey"]) ?? locations.FirstOrDefault() ?? new JObject();
            answer["locations"] = new JArray(locations);
            return answer;
        }
    }
}
