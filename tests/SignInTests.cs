/*
 * Checks sign-in, the current server site and sign-out through a fresh Calc for each test, against
 * the sample store file. Each test reads its results from shared out fields.
 */
using System;
using ClassLibrary1;
using Xunit;

namespace Tests
{
    public class SignInTests
    {
        readonly ICalc calc = new Calc();
        string user, token, domain, endPoint, lastError;
        int error;

        [Fact]
        public void OnPremisesLoginSignsInAndMakesTheServerCurrent()
        {
            // AbsoluteUri turns the store path into a file: URI, and the current site is expected
            // to come back exactly as passed.
            string url = new Uri(Host.Store).AbsoluteUri;
            Assert.True(calc.Imanage_Login(url, false, out user, out token, out domain, out endPoint, out lastError, out error));
            Assert.Equal(Environment.UserName, user);
            Assert.NotEmpty(token);
            Assert.Equal("LAW", domain);
            Assert.Equal("https://rest.example/law", endPoint);
            Assert.Equal(url, calc.Imanage_GetCurrentServerSite());
        }

        [Fact]
        public void CloudLoginFallsBackToAPlainSessionWhenTheServerTakesNoOAuth()
        {
            // The plain path is passed with the cloud flag set; success is expected with an empty
            // REST endpoint, unlike the on-premises login.
            Assert.True(calc.Imanage_Login(Host.Store, true, out user, out token, out domain, out endPoint, out lastError, out error));
            Assert.NotEmpty(token);
            Assert.Equal("LAW", domain);
            Assert.Equal("", endPoint);
        }

        [Fact]
        public void LoginWithNoStoreBehindTheUrlFails()
        {
            // The path names no file, so reading the store throws inside Connect, which records
            // code 1; the token is expected to be "" rather than null.
            Assert.False(calc.Imanage_Login("/no/such/server.json", false, out user, out token, out domain, out endPoint, out lastError, out error));
            Assert.Equal(1, error);
            Assert.Equal("", token);
        }

        [Fact]
        public void SetCurrentServerSiteIsReadBack()
        {
            // No file exists behind this URL, yet setting it is still expected to succeed and be
            // read back.
            Assert.True(calc.Imanage_SetCurrentServerSite("file:///srv/b.json"));
            Assert.Equal("file:///srv/b.json", calc.Imanage_GetCurrentServerSite());
        }

        [Fact]
        public void DisLoginRemovesTheSessionAndClearsTheCurrentServer()
        {
            Host.Login(calc, Host.Store);
            // An empty URL is expected to give false; the signed-in store's path gives true and
            // leaves the current site empty.
            Assert.False(calc.Imanage_DisLogin(""));
            Assert.True(calc.Imanage_DisLogin(Host.Store));
            Assert.Equal("", calc.Imanage_GetCurrentServerSite());

            // With no session left, OpenDlg shows nothing and returns true with empty outputs.
            string database, id, fileName, extension, server;
            // With no form appearing, the timer keeps ticking until the using block disposes it.
            using (Host.Drive(f => Host.Click(f, "cancel")))
            {
                Assert.True(calc.Imanage_OpenDlg(false, false, out database, out id, out fileName, out token, out domain, out user, out extension, out server, ".pdf"));
            }
            Assert.Equal("", token);
        }
    }
}
