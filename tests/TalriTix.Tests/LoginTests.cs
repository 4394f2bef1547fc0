using System.Collections.Generic;
using TalriTix.Core;
using TalriTix.Core.ViewModels.Global;
using Xunit;

namespace TalriTix.Tests
{
    /// <summary>
    /// Takes the fixture directly, so each test logs in itself through LogIn.
    /// </summary>
    public class LoginTests : IClassFixture<ApiFixture>
    {
        static Response<User> LogIn(string password)
        {
            // The device fields are fixed and only the password varies between tests.
            return UserDA.GetLoginMobile("dana@talritix.com", password, "device-1", "Test Phone", "host", "14", "1.0");
        }

        [Fact]
        public void GoodCredentialsFillTheUserAndItsRules()
        {
            Response<User> login = LogIn("bid2026");
            Response<List<int>> rules = UserDA.GetUserRules();

            Assert.Equal(StatusCode.Successful, login.Status);
            Assert.Equal("Dana Whitfield", User.Instance.FullName);
            Assert.False(string.IsNullOrEmpty(User.Instance.passportKey));
            Assert.Equal(StatusCode.Successful, rules.Status);
            Assert.True(User.Instance.CanAddCompany());
        }

        [Fact]
        public void AWrongPasswordComesBackWithTheServersMessageAndNoPassportKey()
        {
            Response<User> login = LogIn("wrong");

            Assert.Equal(StatusCode.ClientError, login.Status);
            Assert.Equal("The username or password is not correct.", login.Message);
            Assert.Null(login.ResponseObject);
        }

        [Fact]
        public void AnUnreachableServerIsANetworkErrorThatSaysWhy()
        {
            string apiUrl = ZALLENEXGlobal.apiUrl;
            // Nothing listens on port 1 of loopback, so the connection is refused. The finally
            // block restores the global URL so later tests reach the server again.
            ZALLENEXGlobal.apiUrl = "http://127.0.0.1:1/api/";
            try
            {
                Response<User> login = LogIn("bid2026");

                Assert.Equal(StatusCode.NetworkError, login.Status);
                Assert.Contains("refused", login.Message);
            }
            finally
            {
                ZALLENEXGlobal.apiUrl = apiUrl;
            }
        }

        [Fact]
        public void AStoredPassportKeyLogsInAgainAndAnUnknownOneIsRefused()
        {
            Response<User> login = LogIn("bid2026");

            // A stored passport key logs in without the password. An unknown key gives
            // PassportKeyError, not ClientError.
            Response<User> again = UserDA.GetUserByKey(login.ResponseObject.userKey, login.ResponseObject.passportKey);
            Response<User> refused = UserDA.GetUserByKey(login.ResponseObject.userKey, "not-a-key");

            Assert.Equal(StatusCode.Successful, again.Status);
            Assert.Equal(StatusCode.PassportKeyError, refused.Status);
        }
    }
}
