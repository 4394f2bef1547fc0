// Stand-in for the TalriTix REST backend: the host, the store and the passport-key check.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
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
                await next();
            });
            var api = app.MapGroup("/api");
            UserRoutes.Map(api, store);
            return app;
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

        public static async Task<JToken> Body(HttpRequest request)
        {
            string text = await new StreamReader(request.Body).ReadToEndAsync();
            return string.IsNullOrWhiteSpace(text) ? new JObject() : JToken.Parse(text);
        }
    }

    // The seed data, held in memory: each root property of the seed file is a collection of JSON objects.
    public class Store
    {
        readonly JObject data;
        int lastKey = 1000;

        // The passport keys given at login, each with its user.
        public Dictionary<string, JObject> Sessions { get; } = new Dictionary<string, JObject>();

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
            return List(name).OfType<JObject>().FirstOrDefault(o => (string)o[keyName] == key);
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
    }
}
