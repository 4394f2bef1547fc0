using System.Linq;
using Microsoft.AspNetCore.Builder;
using TalriTix.Core;
using TalriTix.Core.ViewModels.Global;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalriTix.Tests
{
    // Starts the API stand-in on a free loopback port, with a fresh store, and points Core at it.
    public class ApiFixture : System.IDisposable
    {
        readonly WebApplication app;

        public ApiFixture()
        {
            // Port 0 lets the system choose a free port, and the address actually bound is read
            // back from app.Urls once the server has started.
            app = TalriTixApi.ApiServer.Build(new[] { "--urls", "http://127.0.0.1:0" });
            app.StartAsync().Wait();
            // This is set after StartAsync, because only then does app.Urls hold the chosen port.
            // The value is static, which is why test parallelization is off for the assembly.
            ZALLENEXGlobal.apiUrl = app.Urls.First() + "/api/";
        }

        public void Dispose()
        {
            app.StopAsync().Wait();
        }
    }

    // A test class with its own fresh store; each test starts logged in (with the user's rules).
    public abstract class ApiTest : IClassFixture<ApiFixture>
    {
        /// <summary>
        /// xUnit builds the test class anew for each test, so every test logs in again against the
        /// store of its class.
        /// </summary>
        protected ApiTest(string username = "dana@talritix.com")
        {
            UserDA.GetLoginMobile(username, "bid2026", "device-1", "Test Phone", "host", "14", "1.0");
            // This runs after the login, since the rules route answers for the logged-in session.
            UserDA.GetUserRules();
        }
    }
}
