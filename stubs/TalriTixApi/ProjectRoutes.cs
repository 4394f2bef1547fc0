// Stand-in for the TalriTix REST backend: the bid projects, their plan rooms (sets, folders, files) and communications.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.StaticFiles;
using Newtonsoft.Json.Linq;

namespace TalriTixApi
{
    public static class ProjectRoutes
    {
        public static void Map(WebApplication app, RouteGroupBuilder api, Store store)
        {
            api.MapGet("/project", (HttpRequest request) =>
            {
                string status = ApiServer.Query(request, "StatusKey"), text = ApiServer.Query(request, "SearchText");
                return Reply.Json(new
                {
                    projects = store.List("projects").Where(p => (string.IsNullOrEmpty(status) || (string)p["statusKey"] == status) && ApiServer.Has((string)p["title"], text))
                        .OrderBy(p => (string)p["title"]).Select(p => new { projectKey = p["projectKey"], title = p["title"], dueDate = p["dueDate"] }),
                });
            });
            api.MapGet("/project/status", () => Reply.Json(new
            {
                projectsStatus = store.List("projectStatuses").Select(s => new { statusKey = s["statusKey"], name = s["name"], projectCount = store.All("projects", "statusKey", (string)s["statusKey"]).Count() }),
            }));
            api.MapGet("/project/{key}", (string key) => With(store, key, p =>
            {
                JObject manager = store.Find("users", "userKey", (string)p["managerKey"]);
                return Reply.Json(new
                {
                    projectInformation = new
                    {
                        status = new { name = store.Find("projectStatuses", "statusKey", (string)p["statusKey"])?["name"] },
                        type = new { name = p["type"] },
                        squareFootage = p["squareFootage"],
                        projectAmount = p["projectAmount"],
                        projectDescription = p["projectDescription"],
                    },
                    projectSchedule = new { fullBidDueDate = p["dueDate"] },
                    projectTeam = new { phone = p["phone"], fax = p["fax"], owner = p["owner"], architect = p["architect"], internalOffice = store.Find("internalOffices", "internalOfficeKey", (string)p["internalOfficeKey"]) },
                    projectManager = new { userKey = manager?["userKey"], firstName = manager?["firstName"], lastName = manager?["lastName"] },
                });
            }));
            // The locations invited to the project for the code.
            api.MapGet("/project/{key}/locations", (HttpRequest request, string key) => With(store, key, p => Reply.Json(new
            {
                locations = store.All("invitations", "projectKey", key).Where(i => i["details"].Any(d => (string)d["codeKey"] == ApiServer.Query(request, "codeKey")))
                    .Select(i => LocationRoutes.ForList(store, store.Find("locations", "locationKey", (string)i["locationKey"]))),
            })));

            api.MapGet("/project/{key}/planRoom", (HttpRequest request, string key) => With(store, key, p => Folder(request, p, 0, true)));
            api.MapGet("/project/{key}/planRoom/folder/{folderKey:int}", (HttpRequest request, string key, int folderKey) => With(store, key, p => Folder(request, p, folderKey, false)));
            api.MapGet("/project/{key}/planRoom/set/{setKey:int}", (HttpRequest request, string key, int setKey) => With(store, key, p => Set(request, p, setKey)));
            api.MapGet("/project/{key}/planRoom/file/{fileKey:int}", (HttpRequest request, string key, int fileKey) => WithFile(store, key, fileKey, (p, f) => Reply.Json(FileInfo(request, p, f))));
            api.MapPatch("/project/{key}/planRoom/file/{fileKey:int}", async (HttpRequest request, string key, int fileKey) =>
            {
                JObject body = await ApiServer.Body(request);
                return WithFile(store, key, fileKey, (p, f) =>
                {
                    string name = (string)body["name"] ?? (string)f["name"];
                    if (!ValidName(name) || Children(p, "files", (int)f["folderKey"]).Any(o => o != f && (string)o["name"] == name))
                    {
                        return Reply.Error(400, "The name is not valid, or another file in the folder has it.");
                    }
                    return Reply.Json(FileInfo(request, p, ApiServer.Patch(f, body, "fileKey", "folderKey", "setKey", "content")));
                });
            }).Rule(14);
            api.MapDelete("/project/{key}/planRoom/file/{fileKey:int}", (string key, int fileKey) => WithFile(store, key, fileKey, (p, f) =>
            {
                f.Remove();
                return Results.Ok();
            })).Rule(14);
            api.MapDelete("/project/{key}/planRoom/set/file/{fileKey:int}", (string key, int fileKey) => WithFile(store, key, fileKey, (p, f) =>
            {
                if ((int)f["setKey"] == 0)
                {
                    return Reply.Error(400, "The file is in no set.");
                }
                f["setKey"] = 0;
                return Results.Ok();
            })).Rule(14);

            // Both answer the items that could not be added or moved: unknown ones, and sets or folders put inside themselves.
            api.MapPost("/project/{key}/planRoom/set/{setKey:int}/items", async (HttpRequest request, string key, int setKey) =>
            {
                JObject body = await ApiServer.Body(request);
                return With(store, key, p => Item(p, "sets", setKey) == null ? Reply.NotFound("set") : Reply.Json(Room(request, p,
                    PutInto(p, "sets", body["setKeys"], setKey),
                    Enumerable.Empty<JObject>(),
                    PutInto(p, "files", body["fileKeys"], setKey, "setKey"))));
            }).Rule(14);
            api.MapPatch("/project/{key}/planRoom/folder/{folderKey:int}/items", async (HttpRequest request, string key, int folderKey) =>
            {
                JObject body = await ApiServer.Body(request);
                return With(store, key, p => folderKey != 0 && Item(p, "folders", folderKey) == null ? Reply.NotFound("folder") : Reply.Json(Room(request, p,
                    Enumerable.Empty<JObject>(),
                    PutInto(p, "folders", body["folderKeys"], folderKey),
                    PutInto(p, "files", body["fileKeys"], folderKey, "folderKey"))));
            }).Rule(14);
            api.MapPost("/project/{key}/planRoom/folder/{folderKey:int}", async (HttpRequest request, string key, int folderKey) =>
            {
                JObject body = await ApiServer.Body(request);
                return With(store, key, p =>
                {
                    if (folderKey != 0 && Item(p, "folders", folderKey) == null)
                    {
                        return Reply.NotFound("folder");
                    }
                    foreach (string name in ApiServer.Array(body["names"]).Values<string>().Where(ValidName))
                    {
                        if (!Children(p, "folders", folderKey).Any(f => (string)f["name"] == name))
                        {
                            ((JArray)p["folders"]).Add(new JObject { ["folderKey"] = int.Parse(store.NewKey()), ["parentKey"] = folderKey, ["name"] = name });
                        }
                    }
                    return Folder(request, p, folderKey, folderKey == 0);
                });
            }).Rule(14);
            api.MapPost("/project/{key}/planRoom/set/{setKey:int}", async (HttpRequest request, string key, int setKey) =>
            {
                JObject body = await ApiServer.Body(request);
                return With(store, key, p =>
                {
                    if (setKey != 0 && Item(p, "sets", setKey) == null)
                    {
                        return Reply.NotFound("set");
                    }
                    foreach (string name in ApiServer.Array(body["names"]).Values<string>().Where(ValidName))
                    {
                        if (!Children(p, "sets", setKey).Any(s => (string)s["name"] == name))
                        {
                            ((JArray)p["sets"]).Add(new JObject { ["setKey"] = int.Parse(store.NewKey()), ["parentKey"] = setKey, ["name"] = name, ["updatedOn"] = ApiServer.Now() });
                        }
                    }
                    return setKey == 0 ? Folder(request, p, 0, true) : Set(request, p, setKey);
                });
            }).Rule(14);
            // The upload: a ZALLENEXFile whose content is base64; a file of the same name in the folder is replaced only with Overwrite=true.
            api.MapPost("/project/{key}/planRoom/folder/{folderKey:int}/file", async (HttpRequest request, string key, int folderKey) =>
            {
                JObject body = await ApiServer.Body(request);
                return With(store, key, p =>
                {
                    string name = (string)body["name"];
                    if (folderKey != 0 && Item(p, "folders", folderKey) == null)
                    {
                        return Reply.NotFound("folder");
                    }
                    if (!ValidName(name) || body["content"]?.Type != JTokenType.String)
                    {
                        return Reply.Error(400, "The file needs a valid name and its content.");
                    }
                    JObject file = Children(p, "files", folderKey).FirstOrDefault(f => (string)f["name"] == name);
                    if (file != null && !string.Equals(ApiServer.Query(request, "Overwrite"), "true", StringComparison.OrdinalIgnoreCase))
                    {
                        return Reply.Error(409, "A file named " + name + " is already in this folder.");
                    }
                    if (file == null)
                    {
                        file = new JObject { ["fileKey"] = int.Parse(store.NewKey()), ["folderKey"] = folderKey, ["setKey"] = 0, ["name"] = name, ["description"] = "", ["version"] = "1", ["pages"] = 1, ["pagesSize"] = "" };
                        ((JArray)p["files"]).Add(file);
                    }
                    file["uploadedOn"] = ApiServer.Now();
                    file["content"] = body["content"];
                    return Reply.Json(new { projectId = int.Parse(key), parentId = folderKey, name, contentType = body["contentType"], fileId = file["fileKey"] });
                });
            }).Rule(14);
            // The download link authorizes itself: no passport key (the middleware checks /api/ only).
            app.MapGet("/files/{key}/{fileKey:int}/{name}", (string key, int fileKey) => WithFile(store, key, fileKey, (p, f) =>
            {
                new FileExtensionContentTypeProvider().TryGetContentType((string)f["name"], out string type);
                return Results.Bytes(Bytes(f), type ?? "application/octet-stream");
            }));

            api.MapGet("/project/{key}/communication/last", (string key) => With(store, key, p => p["communications"].Any()
                ? Reply.Json(p["communications"].Last())
                : Reply.NotFound("communication for this project yet")));
            // Stores the communication and invites each recipient location for its codes.
            api.MapPost("/project/{key}/communication", async (HttpRequest request, string key) =>
            {
                JObject body = await ApiServer.Body(request);
                return With(store, key, p =>
                {
                    var recipients = ApiServer.Array(body["recipients"]).ToList();
                    if (recipients.Count == 0 || recipients.Any(r => store.Find("locations", "locationKey", (string)r["locationKey"]) == null))
                    {
                        return Reply.Error(400, "Each recipient must be a known location.");
                    }
                    if (recipients.SelectMany(r => ApiServer.Array(r["codes"])).Any(c => !p["codeKeys"].Values<string>().Contains((string)c["codeKey"])))
                    {
                        return Reply.Error(400, "A code of the invitation is not a code of this project.");
                    }
                    var communication = body["communicationDetails"] as JObject ?? new JObject();
                    communication["sentOn"] = ApiServer.Now();
                    ((JArray)p["communications"]).Add(communication);
                    foreach (JToken recipient in recipients)
                    {
                        foreach (JToken code in ApiServer.Array(recipient["codes"]))
                        {
                            InvitationRoutes.Invite(store, key, (string)recipient["locationKey"], (string)code["codeKey"], recipient["contactKeys"]);
                        }
                    }
                    return Reply.Json(communication);
                });
            });
        }

        static IResult With(Store store, string key, Func<JObject, IResult> call)
        {
            JObject project = store.Find("projects", "projectKey", key);
            return project == null ? Reply.NotFound("project") : call(project);
        }

        static IResult WithFile(Store store, string key, int fileKey, Func<JObject, JObject, IResult> call)
        {
            return With(store, key, p => Item(p, "files", fileKey) is JObject file ? call(p, file) : Reply.NotFound("file"));
        }

        static JObject Item(JObject project, string list, int key)
        {
            return project[list].OfType<JObject>().FirstOrDefault(o => (int)o[list.TrimEnd('s') + "Key"] == key);
        }

        // The sets, folders or files whose parent (or given key field) is the given one; 0 is the root.
        static IEnumerable<JObject> Children(JObject project, string list, int parent, string keyName = null)
        {
            return project[list].OfType<JObject>().Where(o => (int)o[keyName ?? (list == "files" ? "folderKey" : "parentKey")] == parent);
        }

        // Puts each item into the destination; answers those that are unknown or would end up inside themselves.
        static List<JObject> PutInto(JObject project, string list, JToken keys, int destination, string keyName = "parentKey")
        {
            var failed = new List<JObject>();
            foreach (int key in ApiServer.Array(keys).Values<int>())
            {
                JObject item = Item(project, list, key);
                if (item == null || list != "files" && Within(project, list, destination, key))
                {
                    failed.Add(item ?? new JObject { [list.TrimEnd('s') + "Key"] = key, ["name"] = string.Empty });
                    continue;
                }
                item[keyName] = destination;
            }
            return failed;
        }

        static bool Within(JObject project, string list, int key, int ancestor)
        {
            for (JObject item = Item(project, list, key); item != null; item = Item(project, list, (int)item["parentKey"]))
            {
                if ((int)item[list.TrimEnd('s') + "Key"] == ancestor)
                {
                    return true;
                }
            }
            return false;
        }

        static IResult Set(HttpRequest request, JObject project, int setKey)
        {
            return Item(project, "sets", setKey) == null ? Reply.NotFound("set") : Reply.Json(Room(request, project, Children(project, "sets", setKey), Enumerable.Empty<JObject>(), Children(project, "files", setKey, "setKey")));
        }

        static IResult Folder(HttpRequest request, JObject project, int folderKey, bool root)
        {
            if (folderKey != 0 && Item(project, "folders", folderKey) == null)
            {
                return Reply.NotFound("folder");
            }
            return Reply.Json(Room(request, project, root ? Children(project, "sets", 0) : Enumerable.Empty<JObject>(), Children(project, "folders", folderKey), Children(project, "files", folderKey)));
        }

        static JObject Room(HttpRequest request, JObject p, IEnumerable<JObject> sets, IEnumerable<JObject> folders, IEnumerable<JObject> files)
        {
            return new JObject
            {
                ["planRoomSets"] = new JArray(sets.Select(s => new JObject
                {
                    ["setKey"] = s["setKey"], ["name"] = s["name"], ["updatedOn"] = s["updatedOn"],
                    ["setCount"] = Children(p, "sets", (int)s["setKey"]).Count(), ["fileCount"] = Children(p, "files", (int)s["setKey"], "setKey").Count(),
                })),
                ["planRoomFolders"] = new JArray(folders.Select(f => new JObject
                {
                    ["folderKey"] = f["folderKey"], ["name"] = f["name"],
                    ["folderCount"] = Children(p, "folders", (int)f["folderKey"]).Count(), ["fileCount"] = Children(p, "files", (int)f["folderKey"]).Count(),
                })),
                ["planRoomFiles"] = new JArray(files.Select(f => new JObject
                {
                    ["fileKey"] = f["fileKey"], ["name"] = f["name"], ["uploadedOn"] = f["uploadedOn"], ["pages"] = f["pages"] ?? 0,
                    ["viewerLink"] = Link(request, p, f), ["hasDeepZoom"] = (bool?)f["deepZoom"] ?? false,
                })),
            };
        }

        // A file as the file screen reads it (ProjectFiles).
        static JObject FileInfo(HttpRequest request, JObject project, JObject file)
        {
            return new JObject
            {
                ["fileKey"] = file["fileKey"], ["name"] = file["name"], ["description"] = file["description"], ["size"] = Bytes(file).Length,
                ["pages"] = file["pages"] ?? 0, ["pagesSize"] = file["pagesSize"], ["version"] = file["version"],
                ["uploadDate"] = file["uploadedOn"], ["publishDate"] = file["publishDate"],
                ["downloadLink"] = Link(request, project, file), ["deepZoomLink"] = (bool?)file["deepZoom"] == true ? Link(request, project, file) : string.Empty,
            };
        }

        static string Link(HttpRequest request, JObject project, JObject file)
        {
            return request.Scheme + "://" + request.Host + "/files/" + project["projectKey"] + "/" + file["fileKey"] + "/" + Uri.EscapeDataString((string)file["name"]);
        }

        // The stored bytes of an upload; a seeded file holds a short text instead.
        static byte[] Bytes(JObject file)
        {
            return file["content"] == null ? Encoding.UTF8.GetBytes("Stand-in copy of " + file["name"] + "\n") : Convert.FromBase64String((string)file["content"]);
        }

        // The rule of PlanRoom.ValidateFileOrFolderName in Core.
        static bool ValidName(string name)
        {
            return !string.IsNullOrEmpty(name) && Regex.IsMatch(name, "^([a-zA-Z0-9][^*/><?\"|:#]*)$");
        }
    }
}
