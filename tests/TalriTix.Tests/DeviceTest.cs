using System;
using System.IO;
using TalriTix.Device;
using Xunit;

namespace TalriTix.Tests
{
    // A phone with its own data folder, running the app from its start against the API stand-in, driven as a user drives it.
    public abstract class DeviceTest : IClassFixture<ApiFixture>, IDisposable
    {
        /// <summary>
        /// Each test instance gets its own folder, so nothing stored by one test is seen by
        /// another. Dispose removes the folder.
        /// </summary>
        readonly string dataDir = Path.Combine(Path.GetTempPath(), "talritix-" + Guid.NewGuid().ToString("N"));
        protected string Screen;

        protected DeviceTest()
        {
            // xUnit builds a new instance for every test, so every test starts the app afresh.
            Start();
        }

        ConsoleDevice device;

        // Starts the app again, as the launcher does, keeping what the phone stored.
        protected string Start()
        {
            // A new device reads the same folder, so a restart keeps logins and stored data.
            device = new ConsoleDevice();
            return Screen = device.Start(dataDir);
        }

        protected string Do(params string[] commands)
        {
            foreach (string command in commands)
            {
                Screen = device.Do(command);
                // Checking after every command makes a failure show at the command that caused it.
                Assert.DoesNotContain("crash:", Screen);
                Assert.DoesNotContain("error:", Screen);
            }
            return Screen;
        }

        protected string LogIn()
        {
            return Do("type txtUserEmail dana@talritix.com", "type txtUserPassword bid2026", "tap btnLogin");
        }

        // Opens the drawer and picks the entry with that label.
        protected string Menu(string label)
        {
            Do("tap linearLayoutMasterLeftButtons.0");
            return Do("item lstMenu " + Row("lstMenu", label));
        }

        // Taps the row of a list that shows the text, on the screen as it is now.
        protected string Pick(string list, string text)
        {
            return Do("item " + list + " " + Row(list, text));
        }

        // The position of the row of a list that shows the text.
        protected int Row(string list, string text)
        {
            // A list's header is indented two spaces and followed by " (". Its rows start with "\n
            // [". The text is searched only from the header on, and the nearest row start before
            // the text is taken.
            int listAt = Screen.IndexOf("  " + list + " (");
            int textAt = listAt < 0 ? -1 : Screen.IndexOf(text, listAt);
            int rowAt = textAt < 0 ? -1 : Screen.LastIndexOf("\n    [", textAt);
            // A row start before the header would belong to an earlier list, so the row must come
            // after it.
            Assert.True(rowAt > listAt, list + " shows no row with " + text + ":\n" + Screen);
            // Skip the 6 characters of "\n    [" and read up to "]". For example, "\n    [3] Nina
            // Brooks" gives 3.
            return int.Parse(Screen.Substring(rowAt + 6, Screen.IndexOf(']', rowAt) - rowAt - 6));
        }

        public void Dispose()
        {
            Directory.Delete(dataDir, true);
        }
    }
}
