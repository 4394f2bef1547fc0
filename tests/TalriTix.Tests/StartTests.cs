/*
 * Covers the app's start: login and its validation messages, automatic login on the next start
 * until logout, the dashboard notifications and their detail, the About and Support links, and the
 * return to login when a call gets a 401. ExpireThePassport swaps the shared client's PassportKey
 * header so that the next API call is rejected, which the last two tests rely on.
 */
using TalriTix.Core.Providers;
using Xunit;

namespace TalriTix.Tests
{
    // Jobs 1a, 1b, 2a, 2b, 15 and 16: log in, the dashboard's notifications and their detail, About, Support, log out.
    public class StartTests : DeviceTest
    {
        static void ExpireThePassport()
        {
            // The header is removed before it is added again, because DefaultRequestHeaders.Add
            // appends another value instead of replacing the existing one.
            WebResponseProvider.Client.DefaultRequestHeaders.Remove("PassportKey");
            WebResponseProvider.Client.DefaultRequestHeaders.Add("PassportKey", "expired");
        }

        [Fact]
        public void LoggingInOpensTheDashboardWithTheUsersNotifications()
        {
            LogIn();

            Assert.Contains("== DashboardActivity", Screen);
            Assert.Contains("Addendum 1 posted: Riverside Medical Office Building", Screen);
        }

        [Fact]
        public void AWrongPasswordShowsTheServersMessageAndClearsThePassword()
        {
            Do("type txtUserEmail dana@talritix.com", "type txtUserPassword wrong", "tap btnLogin");

            Assert.Contains("snackbar: The username or password is not correct.", Screen);
            Assert.Contains("txtUserPassword (EditText): \"\"", Screen);
        }

        [Fact]
        public void EachMissingFieldHasItsOwnMessage()
        {
            Assert.Contains("snackbar: Please enter your username and password.", Do("tap btnLogin"));
            Assert.Contains("snackbar: Please enter your password.", Do("type txtUserEmail dana@talritix.com", "tap btnLogin"));
            // Start relaunches the app, so the username check can be seen without the e-mail typed
            // earlier.
            Start();
            Assert.Contains("snackbar: Please enter your username.", Do("type txtUserPassword bid2026", "tap btnLogin"));
        }

        [Fact]
        public void TheNextStartLogsInByItselfUntilTheUserLogsOut()
        {
            LogIn();

            // A start with a stored session skips login. After Log out, the login screen shows an
            // empty e-mail field, and a new Start stays on login.
            Assert.Contains("== DashboardActivity", Start());
            Assert.Contains("txtUserEmail (EditText): \"\"", Menu("Log out"));
            Assert.Contains("== LoginActivity", Start());
        }

        [Fact]
        public void ANotificationsDetailStepsOverSystemNoticesAndStoresItsReadFlag()
        {
            LogIn();
            // The forward arrow steps past system notices to the next user notification.
            Do("item recyclerV " + Row("recyclerV", "Summit Steel Erectors"), "tap tvNotiDetForwardArrow");
            Assert.Contains("tvNotiDetTitle (TextView): Bids due Friday", Screen);

            // The second tap confirms the alert before the read flag is stored.
            Do("tap ButtonReadUnred", "tap MyButtonAlert2");
            Assert.Contains("snackbar: Marked as unread", Screen);

            Do("back");
            // Back on the list, each row's leading icon reflects its stored read state.
            Assert.Contains("\\uE001 | Bids due Friday", Screen);
            Assert.Contains("\\uE05F | Summit Steel Erectors", Screen);
        }

        [Fact]
        public void AboutAndSupportHandTheirLinksToOtherApps()
        {
            LogIn();

            Menu("About");
            Assert.Contains("intent: android.intent.action.VIEW data=https://vendor.example/privacy-policy/", Do("tap buttonLinkPP"));
            Menu("Support");
            Assert.Contains("data=tel:", Do("tap button_support_call_us"));
            Assert.Contains("android.intent.extra.EMAIL=[support@helpdesk.example]", Do("tap button_support_email_us"));
        }

        [Fact]
        public void ACallAnswered401SendsTheUserBackToLogin()
        {
            LogIn();
            Do("item recyclerV 0");
            // The passport expires while a detail is open, so the next call, made when going back,
            // gets a 401.
            ExpireThePassport();

            Do("back");

            Assert.Contains("== LoginActivity", Screen);
            // The stored session is cleared as well, so a fresh start stays on login.
            Assert.Contains("== LoginActivity", Start());
        }

        [Fact]
        public void BackToLoginFromADeeperScreenLeavesNoScreenBehind()
        {
            LogIn();
            Menu("Companies A-Z");
            ExpireThePassport();

            // With the passport expired, the detail call sends the user to login. Going back then
            // closes the app, which shows that login replaced the whole screen stack.
            Assert.Contains("== LoginActivity", Pick("recyclerView", "Bluebird Electric (Boise)"));
            Assert.Contains("the app is closed", Do("back"));
        }
    }
}
