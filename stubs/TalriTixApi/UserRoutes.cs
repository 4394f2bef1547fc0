// Stand-in for the TalriTix REST backend: the user, login and rules.
using System;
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
            api.MapGet("/user/loginMobile", (HttpRequest request) =>
            {
                JObject user = store.Find("users", "username", ApiServer.Query(request, "Username"));
                if (user == null || (string)user["password"] != ApiServer.Query(request, "Password"))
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
            api.MapGet("/user/{userKey}", (string userKey) =>
            {
                JObject user = store.Find("users", "userKey", userKey);
                return user == null ? Reply.Error(404, "There is no such user.") : Reply.Json(Public(user));
            });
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
