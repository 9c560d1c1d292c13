/*
 * Drives LoginHelper against a loopback server whose handler supplies the reply, checking what it
 * keeps on success and how it gives up when refused.
 */
using System;
using System.Text.RegularExpressions;
using PritaDex.Http;
using Xunit;

namespace Security.Tests
{
    public class LoginHelperTests
    {
        public LoginHelperTests()
        {
            // LoginHelper logs through the file Logger: keep it writing where no test deletes.
            LoggerTests.Fresh(LoggerTests.s_IdleDir);
        }

        [Fact]
        public void LoginKeepsTheServersTokenAndUid()
        {
            string form = null;
            using var server = new LoopbackServer((req, body) =>
            {
                form = body;
                return "{\"errorcode\":\"0\",\"msg\":\"ok\",\"data\":{\"uid\":\"7\",\"token\":\"tk\",\"token_key\":\"kk\"}}";
            });
            LoginHelper.Login(server.Url + "login", "ann", "secret", 5);
            Assert.True(LoginHelper.IsLogin);
            Assert.Equal(("7", "tk", "kk"), (LoginHelper.UID, LoginHelper.Token, LoginHelper.TokenKey));
            // The form carries user and pwd fields, but the password never appears as it was
            // typed.
            Assert.Contains("user=ann&pwd=", form);
            Assert.DoesNotContain("secret", form);
        }

        [Fact]
        public void RefusedLoginGivesUpAfterItsTime()
        {
            using var server = new LoopbackServer((req, body) => "{\"errorcode\":\"401\",\"msg\":\"bad password\",\"data\":\"\"}");
            // The last argument is 0, so after the one refused attempt the call throws at once;
            // the single request the server saw shows there was no retry.
            Exception e = Assert.Throws<Exception>(() => LoginHelper.Login(server.Url + "login", "ann", "wrong", 0));
            Assert.Equal("登录超时！", e.Message);
            Assert.False(LoginHelper.IsLogin);
            Assert.Single(server.Seen);
        }
    }
}
