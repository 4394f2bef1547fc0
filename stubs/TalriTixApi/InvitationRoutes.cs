// Stand-in for the TalriTix REST backend: the invitations (one per project and location, a detail per code), their contacts and notes.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;

namespace TalriTixApi
{
    public static class InvitationRoutes
    {
        public static void Map(RouteGroupBuilder api, Store store)
        {
            api.MapGet("/project/{key}/invitation", (HttpRequest request, string key) =>
            {
                string codeKey = ApiServer.Query(request, "CodeKey");
                return store.Find("projects", "projectKey", key) == null ? Reply.NotFound("project") : Reply.Json(new
                {
                    invitations = store.All("invitations", "projectKey", key).Where(i => string.IsNullOrEmpty(codeKey) || i["details"].Any(d => (string)d["codeKey"] == codeKey)).Select(i => View(store, i)),
                });
            });
            // Makes the codes bid codes of the project; answers the detail an invitation for the first one starts with.
            api.MapPost("/project/{key}/invitation", async (HttpRequest request, string key) =>
            {
                var codes = ApiServer.Array((await ApiServer.Body(request))["codes"]).Values<string>().ToList();
                JObject project = store.Find("projects", "projectKey", key);
                if (project == null || codes.Count == 0 || codes.Any(c => store.Find("codes", "codeKey", c) == null))
                {
                    return project == null ? Reply.NotFound("project") : Reply.Error(400, "Send one or more known code keys.");
                }
                project["codeKeys"] = new JArray(project["codeKeys"].Values<string>().Union(codes));
                return Reply.Json(new { code = CodeRoutes.Codes(store, codes.Take(1)).First(), invitationStatus = FirstStatus(store), invitedContacts = new JArray() });
            });
            api.MapGet("/invitation/{key}", (string key) => With(store, key, i => Reply.Json(View(store, i))));
            api.MapPatch("/invitation/{key}/comment", async (HttpRequest request, string key) =>
            {
                JToken comment = (await ApiServer.Body(request))["comment"];
                return With(store, key, i =>
                {
                    i["comment"] = comment ?? string.Empty;
                    return Reply.Json(View(store, i));
                });
            });
            // A contact of the invited location, added to or removed from every detail of the invitation.
            api.MapPost("/invitation/{key}/contact/{contactKey}", (string key, string contactKey) => With(store, key, i => Contacts(store, i, i["details"], contactKey, true)));
            api.MapDelete("/invitation/{key}/contact/{contactKey}", (string key, string contactKey) => With(store, key, i => Contacts(store, i, i["details"], contactKey, false)));

            api.MapPatch("/invitationDetail/{key}", (HttpRequest request, string key) => WithDetail(store, key, (i, d) =>
            {
                JToken current = store.Find("invitationStatuses", "invitationStatusKey", (string)d["statusKey"]);
                JObject next = store.Find("invitationStatuses", "invitationStatusKey", ApiServer.Query(request, "StatusKey"));
                if (next == null)
                {
                    return Reply.NotFound("invitation status");
                }
                if (next != current && !current["invitationStatusEnable"].Values<string>().Contains((string)next["invitationStatusKey"]))
                {
                    return Reply.Error(400, "An invitation that is " + current["name"] + " cannot become " + next["name"] + ".");
                }
                d["statusKey"] = next["invitationStatusKey"];
                d["updatedOn"] = ApiServer.Now();
                return Reply.Json(View(store, i));
            }));
            // Contacts of the location that are no project recipients, and contacts once removed from the detail; neither invited now.
            api.MapGet("/invitationDetail/{key}/excludedContact", (string key) => WithDetail(store, key, (i, d) => Reply.Json(new
            {
                contacts = store.All("contacts", "locationKey", (string)i["locationKey"]).Where(c => !(bool)c["projectRecipient"] && !Has(d, "contactKeys", c)).Select(ContactRoutes.View),
            })));
            api.MapGet("/invitationDetail/{key}/removedContact", (string key) => WithDetail(store, key, (i, d) => Reply.Json(new
            {
                contacts = store.All("contacts", "locationKey", (string)i["locationKey"]).Where(c => Has(d, "removedContactKeys", c) && !Has(d, "contactKeys", c)).Select(ContactRoutes.View),
            })));
            api.MapPost("/invitationDetail/{key}/contact/{contactKey}", (string key, string contactKey) => WithDetail(store, key, (i, d) => Contacts(store, i, new[] { d }, contactKey, true)));
            api.MapDelete("/invitationDetail/{key}/contact/{contactKey}", (string key, string contactKey) => WithDetail(store, key, (i, d) => Contacts(store, i, new[] { d }, contactKey, false)));

            api.MapGet("/invitationActivity", (HttpRequest request) => Reply.Json(new
            {
                projectInvitationActivities = store.All("invitations", "projectKey", ApiServer.Query(request, "ProjectKey")).Where(i => (string)i["locationKey"] == ApiServer.Query(request, "LocationKey"))
                    .SelectMany(i => i["details"].SelectMany(d => Activities(store, i, d))),
            }));

            api.MapGet("/invitation/{key}/note", (string key) => With(store, key, i => Notes(store, i)));
            api.MapPost("/invitation/{key}/note", async (HttpRequest request, HttpContext context, string key) =>
            {
                JObject body = await ApiServer.Body(request);
                return With(store, key, i =>
                {
                    if (string.IsNullOrWhiteSpace((string)body["note"]))
                    {
                        return Reply.Error(400, "A note needs its text.");
                    }
                    var note = new JObject { ["projectNoteKey"] = store.NewKey(), ["userKey"] = ApiServer.User(context)["userKey"] };
                    ((JArray)i["notes"]).Add(ApplyNote(note, body));
                    return Notes(store, i);
                });
            });
            api.MapPatch("/invitation/{key}/note/{noteKey}", async (HttpRequest request, string key, string noteKey) =>
            {
                JObject body = await ApiServer.Body(request);
                return WithNote(store, key, noteKey, (i, n) =>
                {
                    ApplyNote(n, body);
                    return Notes(store, i);
                });
            });
            api.MapPatch("/invitation/{key}/note/{noteKey}/completed", (string key, string noteKey) => WithNote(store, key, noteKey, (i, n) =>
            {
                n["completedDate"] = ApiServer.Now();
                return Notes(store, i);
            }));
            api.MapDelete("/invitation/{key}/note/{noteKey}", (string key, string noteKey) => WithNote(store, key, noteKey, (i, n) =>
            {
                n.Remove();
                return Results.Ok();
            }));
        }

        // Invites the location to the project for the code: its invitation gets a detail for the code unless it has one.
        public static void Invite(Store store, string projectKey, string locationKey, string codeKey, JToken contactKeys)
        {
            JObject invitation = store.All("invitations", "projectKey", projectKey).FirstOrDefault(i => (string)i["locationKey"] == locationKey);
            if (invitation == null)
            {
                invitation = new JObject { ["invitationKey"] = store.NewKey(), ["projectKey"] = projectKey, ["locationKey"] = locationKey, ["comment"] = "", ["details"] = new JArray(), ["notes"] = new JArray() };
                store.List("invitations").Add(invitation);
            }
            if (invitation["details"].Any(d => (string)d["codeKey"] == codeKey))
            {
                return;
            }
            var invited = ApiServer.Array(contactKeys).Values<string>().ToList();
            if (invited.Count == 0)
            {
                invited = store.All("contacts", "locationKey", locationKey).Where(c => (bool)c["projectRecipient"]).Select(c => (string)c["contactKey"]).ToList();
            }
            ((JArray)invitation["details"]).Add(new JObject
            {
                ["invitationDetailKey"] = store.NewKey(), ["codeKey"] = codeKey, ["statusKey"] = FirstStatus(store)["invitationStatusKey"],
                ["contactKeys"] = new JArray(invited), ["removedContactKeys"] = new JArray(), ["invitedOn"] = ApiServer.Now(), ["updatedOn"] = ApiServer.Now(),
            });
        }

        // A detail was invited once; a later updatedOn is when its status last changed.
        static IEnumerable<object> Activities(Store store, JToken invitation, JToken detail)
        {
            yield return new { invitationKey = invitation["invitationKey"], codeKey = detail["codeKey"], activity = "Invited", date = detail["invitedOn"] };
            if ((string)detail["updatedOn"] != (string)detail["invitedOn"])
            {
                string status = (string)store.Find("invitationStatuses", "invitationStatusKey", (string)detail["statusKey"])["name"];
                yield return new { invitationKey = invitation["invitationKey"], codeKey = detail["codeKey"], activity = "Status: " + status, date = detail["updatedOn"] };
            }
        }

        static JObject FirstStatus(Store store)
        {
            return store.Find("invitationStatuses", "name", "Invited") ?? (JObject)store.List("invitationStatuses").First();
        }

        static IResult With(Store store, string key, Func<JObject, IResult> call)
        {
            JObject invitation = store.Find("invitations", "invitationKey", key);
            return invitation == null ? Reply.NotFound("invitation") : call(invitation);
        }

        static IResult WithDetail(Store store, string key, Func<JObject, JObject, IResult> call)
        {
            JObject invitation = store.List("invitations").OfType<JObject>().FirstOrDefault(i => i["details"].Any(d => (string)d["invitationDetailKey"] == key));
            return invitation == null ? Reply.NotFound("invitation detail") : call(invitation, (JObject)invitation["details"].First(d => (string)d["invitationDetailKey"] == key));
        }

        static IResult WithNote(Store store, string key, string noteKey, Func<JObject, JObject, IResult> call)
        {
            return With(store, key, i => i["notes"].FirstOrDefault(n => (string)n["projectNoteKey"] == noteKey) is JObject note ? call(i, note) : Reply.NotFound("note"));
        }

        static bool Has(JToken detail, string list, JToken contact)
        {
            return detail[list].Values<string>().Contains((string)contact["contactKey"]);
        }

        // Adds the contact to the details' invited contacts (and takes it off their removed ones), or the other way round.
        static IResult Contacts(Store store, JObject invitation, IEnumerable<JToken> details, string contactKey, bool add)
        {
            if (store.All("contacts", "locationKey", (string)invitation["locationKey"]).All(c => (string)c["contactKey"] != contactKey))
            {
                return Reply.NotFound("contact at the invited location");
            }
            foreach (JToken detail in details)
            {
                var to = (JArray)detail[add ? "contactKeys" : "removedContactKeys"];
                var from = (JArray)detail[add ? "removedContactKeys" : "contactKeys"];
                from.Where(k => (string)k == contactKey).ToList().ForEach(k => k.Remove());
                if (!to.Values<string>().Contains(contactKey))
                {
                    to.Add(contactKey);
                }
            }
            return Reply.Json(View(store, invitation));
        }

        // An invitation as the client reads it: its location in full, and per detail the code, the status and the invited contacts.
        static JObject View(Store store, JObject invitation)
        {
            return new JObject
            {
                ["invitationKey"] = invitation["invitationKey"],
                ["comment"] = invitation["comment"],
                ["location"] = LocationRoutes.Details(store, store.Find("locations", "locationKey", (string)invitation["locationKey"])),
                ["invitationDetails"] = new JArray(invitation["details"].Select(d => new JObject
                {
                    ["invitationDetailKey"] = d["invitationDetailKey"],
                    ["code"] = CodeRoutes.Codes(store, new[] { (string)d["codeKey"] }).First(),
                    ["invitationStatus"] = store.Find("invitationStatuses", "invitationStatusKey", (string)d["statusKey"]),
                    ["invitedContacts"] = new JArray(d["contactKeys"].Select(k => store.Find("contacts", "contactKey", (string)k)).Where(c => c != null).Select(ContactRoutes.View)),
                    ["invitedOn"] = d["invitedOn"],
                    ["updatedOn"] = d["updatedOn"],
                })),
            };
        }

        static JObject ApplyNote(JObject note, JObject body)
        {
            foreach (string field in new[] { "note", "followUpDate", "completedDate" }.Where(body.ContainsKey))
            {
                note[field] = body[field];
            }
            note["userKey"] = body.SelectToken("user.userKey") ?? note["userKey"];
            note["contactKey"] = body.SelectToken("contact.contactKey") ?? note["contactKey"];
            return note;
        }

        static IResult Notes(Store store, JObject invitation)
        {
            return Reply.Json(new
            {
                projectNotes = invitation["notes"].Select(n => new
                {
                    projectNoteKey = n["projectNoteKey"], note = n["note"], followUpDate = n["followUpDate"], completedDate = n["completedDate"],
                    user = store.Find("users", "userKey", (string)n["userKey"]) is JObject u ? new { userKey = u["userKey"], username = u["username"], fullName = u["fullName"] } : null,
                    contact = store.Find("contacts", "contactKey", (string)n["contactKey"]) is JObject c ? ContactRoutes.View(c) : null,
                }),
            });
        }
    }
}
