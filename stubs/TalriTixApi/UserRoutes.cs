// Stand-in for the TalriTix REST backend: the user, login and rules, the users, notifications and the global search.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json.Linq;

namespace TalriTixApi
{
    public static class UserRoutes
    {
        public static void Map(RouteGroupBuilder api, Store store)
        {
            api.MapPost("/user/loginMobile", async (HttpRequest request) =>
            {
                IFormCollection form = await request.ReadFormAsync();
                JObject user = store.Find("users", "username", (string)form["Username"]);
                if (user == null || (string)user["password"] != (string)form["Password"])
                {
                    return Reply.Error(400, "The username or password is not correct.");
                }
                JObject answer = Public(user);
                answer["passportKey"] = Guid.NewGuid().ToString("N");
                lock (store.Sessions)
                {
                    store.Sessions.Add((string)answer["passportKey"], user);
                }
                return Reply.Json(answer);
            });
            api.MapGet("/user/rule", (HttpContext context) => Reply.Json(new { rules = ApiServer.User(context)["rules"] }));
            api.MapGet("/user", () => Reply.Json(new { users = store.List("users").Select(u => new { userKey = u["userKey"], username = u["username"], fullName = u["fullName"] }) }));
            api.MapGet("/user/notification", (HttpContext context) => Reply.Json(new
            {
                notifications = store.All("notifications", "userKey", (string)ApiServer.User(context)["userKey"]).OrderByDescending(n => (string)n["startOn"]).Select(Notification),
            }));
            api.MapGet("/user/notification/{key}", (HttpContext context, string key) =>
            {
                JObject notification = store.All("notifications", "userKey", (string)ApiServer.User(context)["userKey"]).FirstOrDefault(n => (string)n["notificationKey"] == key);
                if (notification == null)
                {
                    return Reply.NotFound("notification");
                }
                if (bool.TryParse(ApiServer.Query(context.Request, "markAsRead"), out bool read))
                {
                    notification["isRead"] = read;
                }
                return Reply.Json(Notification(notification));
            });
            api.MapGet("/user/globalSearch", (HttpRequest request) =>
            {
                string text = ApiServer.Query(request, "searchText") ?? string.Empty;
                return Reply.Json(new
                {
                    projects = store.List("projects").Where(p => ApiServer.Has((string)p["title"], text)).Select(p => new { projectKey = p["projectKey"], title = p["title"] }),
                    locations = store.List("locations").Select(l => LocationRoutes.ForList(store, l)).Where(l => ApiServer.Has(l.companyName + " " + l.locationName, text)),
                    contacts = store.List("contacts").Where(c => ContactRoutes.NameHas(c, text)).Select(ContactRoutes.View),
                });
            });
            api.MapGet("/user/{userKey}", (string userKey) =>
            {
                JObject user = store.Find("users", "userKey", userKey);
                return user == null ? Reply.Error(404, "There is no such user.") : Reply.Json(Public(user));
            });
        }

        static JObject Notification(JToken notification)
        {
            var answer = (JObject)notification.DeepClone();
            answer.Remove("userKey");
            return answer;
        }

        // A user as the client sees it: without the password and the rules.
        static JObject Public(JObject user)
        {
            var answer = (JObject)user.DeepClone();
            answer.Remove("password");
            answer.Remove("rules");
            return answer;
        }
    }
}
