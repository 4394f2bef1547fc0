// Stand-in for the TalriTix REST backend: the contacts (each belongs to one location).
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;

namespace TalriTixApi
{
    public static class ContactRoutes
    {
        public static void Map(RouteGroupBuilder api, Store store)
        {
            api.MapGet("/contact", (HttpRequest request) => Reply.Json(new
            {
                contacts = store.List("contacts").Where(c => NameHas(c, ApiServer.Query(request, "SearchText"))).Select(View),
            }));
            api.MapGet("/contact/{key}", (string key) =>
            {
                JObject contact = store.Find("contacts", "contactKey", key);
                return contact == null ? Reply.NotFound("contact") : Reply.Json(View(contact));
            });
            api.MapGet("/contact/{key}/location", (string key) =>
            {
                JObject contact = store.Find("contacts", "contactKey", key);
                return contact == null ? Reply.NotFound("contact") : Reply.Json(LocationRoutes.ForList(store, store.Find("locations", "locationKey", (string)contact["locationKey"])));
            });
            api.MapPatch("/contact/{key}", async (HttpRequest request, string key) =>
            {
                JObject contact = store.Find("contacts", "contactKey", key);
                if (contact == null)
                {
                    return Reply.NotFound("contact");
                }
                JObject body = await ApiServer.Body(request);
                CatalogueRoutes.Pick(store, body, "role", "roles", "roleKey");
                return Reply.Json(View(ApiServer.Patch(contact, body, "contactKey", "locationKey")));
            }).Rule(6);
            api.MapDelete("/contact/{key}", (string key) =>
            {
                JObject contact = store.Find("contacts", "contactKey", key);
                contact?.Remove();
                return contact == null ? Reply.NotFound("contact") : Results.Ok();
            }).Rule(6);
        }

        public static bool NameHas(JToken contact, string text)
        {
            return ApiServer.Has(string.Join(" ", new[] { contact["firstName"], contact["middleName"], contact["lastName"] }.Select(n => (string)n).Where(n => !string.IsNullOrEmpty(n))), text);
        }

        // A contact as the client sees it: without the key of its location.
        public static JObject View(JToken contact)
        {
            var answer = (JObject)contact.DeepClone();
            answer.Remove("locationKey");
            return answer;
        }
    }
}
