// Stand-in for the TalriTix REST backend: the host, the store and the passport-key check.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalriTixApi
{
    public static class ApiServer
    {
        // Builds the server; a test passes --urls http://127.0.0.1:0 and reads the port from app.Urls after StartAsync.
        public static WebApplication Build(string[] args, string seedPath = null)
        {
            var builder = WebApplication.CreateBuilder(args);
            var app = builder.Build();
            var store = new Store(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
            app.Use(async (context, next) =>
            {
                context.Request.Path = Regex.Replace(context.Request.Path.Value, "/{2,}", "/");
                string path = context.Request.Path.Value;
                JObject user;
                lock (store.Sessions)
                {
                    store.Sessions.TryGetValue(PassportKey(context.Request) ?? string.Empty, out user);
                }
                context.Items["user"] = user;
                if (path.StartsWith("/api/") && path != "/api/user/loginMobile" && user == null)
                {
                    await Reply.Error(401, "The passport key is missing or unknown; please log in again.").ExecuteAsync(context);
                    return;
                }
                // One call at a time: the store is plain JSON and the routes change it in place.
                await store.Gate.WaitAsync();
                try
                {
                    await next();
                }
                finally
                {
                    store.Gate.Release();
                }
            });
            app.UseRouting(); // after the middleware, so that routes match the collapsed path
            var api = app.MapGroup("/api");
            CatalogueRoutes.Map(api, store);
            UserRoutes.Map(api, store);
            CodeRoutes.Map(api, store);
            ContactRoutes.Map(api, store);
            CompanyRoutes.Map(api, store);
            LocationRoutes.Map(api, store);
            ProjectRoutes.Map(app, api, store);
            InvitationRoutes.Map(api, store);
            return app;
        }

        // A route for callers whose user holds the given rule (see User.Rule in Core); others get 403.
        public static RouteHandlerBuilder Rule(this RouteHandlerBuilder route, int rule)
        {
            return route.AddEndpointFilter(async (context, next) => User(context.HttpContext)["rules"].Values<int>().Contains(rule)
                ? await next(context)
                : Reply.Error(403, "Your user is not allowed to do this."));
        }

        // The current time as the store keeps dates.
        public static string Now()
        {
            return DateTime.Now.ToString("s");
        }

        // Copies the fields that arrive (nulls included) onto the stored object, except the fixed ones.
        public static JObject Patch(JObject stored, JObject body, params string[] fixedFields)
        {
            foreach (string field in fixedFields)
            {
                body.Remove(field);
            }
            stored.Merge(body, new JsonMergeSettings { MergeNullValueHandling = MergeNullValueHandling.Merge, MergeArrayHandling = MergeArrayHandling.Replace });
            return stored;
        }

        // An array of the body, or an empty one when it is missing or null.
        public static JArray Array(JToken token)
        {
            return token as JArray ?? new JArray();
        }

        // Whether text holds part, ignoring case; no part matches every text.
        public static bool Has(string text, string part)
        {
            return string.IsNullOrEmpty(part) || (text ?? string.Empty).Contains(part, StringComparison.OrdinalIgnoreCase);
        }

        static string PassportKey(HttpRequest request)
        {
            string key = request.Headers["PassportKey"];
            return string.IsNullOrEmpty(key) ? Query(request, "PassportKey") : key;
        }

        // Query keys are matched without regard to case, as the client spells them several ways.
        public static string Query(HttpRequest request, string name)
        {
            var pair = request.Query.FirstOrDefault(q => string.Equals(q.Key.TrimStart('?'), name, StringComparison.OrdinalIgnoreCase));
            return pair.Key == null ? null : (string)pair.Value;
        }

        public static JObject User(HttpContext context)
        {
            return (JObject)context.Items["user"];
        }

        // The request's JSON with every property name starting lower-case: some models arrive PascalCase.
        public static async Task<JObject> Body(HttpRequest request)
        {
            string text = await new StreamReader(request.Body).ReadToEndAsync();
            return string.IsNullOrWhiteSpace(text) ? new JObject() : (JObject)Camel(JToken.Parse(text));
        }

        static JToken Camel(JToken token)
        {
            if (token is JObject o)
            {
                return new JObject(o.Properties().Select(p => new JProperty(p.Name.Length == 0 ? p.Name : char.ToLowerInvariant(p.Name[0]) + p.Name.Substring(1), Camel(p.Value))));
            }
            return token is JArray a ? new JArray(a.Select(Camel)) : token;
        }
    }

    // The seed data, held in memory: each root property of the seed file is a collection of JSON objects.
    public class Store
    {
        readonly JObject data;
        int lastKey = 1000;

        // The passport keys given at login, each with its user.
        public Dictionary<string, JObject> Sessions { get; } = new Dictionary<string, JObject>();

        public SemaphoreSlim Gate { get; } = new SemaphoreSlim(1);

        public Store(string seedPath)
        {
            data = JObject.Parse(File.ReadAllText(seedPath));
        }

        public JArray List(string name)
        {
            return (JArray)data[name];
        }

        public JObject Find(string name, string keyName, string key)
        {
            return All(name, keyName, key).FirstOrDefault();
        }

        // The objects of a collection whose keyName holds key (a string, or an int written as one).
        public IEnumerable<JObject> All(string name, string keyName, string key)
        {
            return List(name).OfType<JObject>().Where(o => (string)o[keyName] == key);
        }

        public string NewKey()
        {
            lock (data)
            {
                return (++lastKey).ToString();
            }
        }
    }

    public static class Reply
    {
        public static IResult Json(object body)
        {
            return Results.Content(JsonConvert.SerializeObject(body), "application/json");
        }

        public static IResult Error(int status, string message)
        {
            return Results.Content(JsonConvert.SerializeObject(new { message }), "application/json", null, status);
        }

        public static IResult NotFound(string what)
        {
            return Error(404, "There is no such " + what + ".");
        }
    }
}
