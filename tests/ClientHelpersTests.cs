using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using NorleDex.Common;
using NorleDex.Common.Expand;
using NorleDex.Models;
using Xunit;

namespace NorleDex.Tests
{
    public class ClientHelpersTests
    {
        /// <summary>
        /// Asks the OS for a free port by binding to port 0, reads the number and releases it.
        /// Exchange then listens on that port, while the failure test leaves it unbound to get a
        /// refused connection.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Answers one request on 127.0.0.1 and hands back what was sent.
        /// </summary>
        private static async Task<(string reply, string userAgent, string body)> Exchange(Func<string, Task<string>> call, int status, string setCookie)
        {
            string prefix = "http://127.0.0.1:" + FreePort() + "/";
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                // The call starts before GetContextAsync and is awaited only after the response is
                // closed, so client and server run together. Awaiting it first would wait for a
                // reply that is never sent.
                var replyTask = call(prefix + "api?id=7");
                var context = await listener.GetContextAsync();
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                context.Response.StatusCode = status;
                if (setCookie != null)
                {
                    context.Response.AppendHeader("Set-Cookie", setCookie);
                }
                byte[] answer = Encoding.UTF8.GetBytes("{\"code\":1}");
                context.Response.OutputStream.Write(answer, 0, answer.Length);
                context.Response.Close();
                return (await replyTask, context.Request.UserAgent, body);
            }
        }

        [Fact]
        public async Task HttpHelp_SendsParametersAndUserAgentAndKeepsReplyCookies()
        {
            // Clears stored cookies so the assertion below can only see the cookie set by this
            // reply.
            PublicStatic.NowCommonInfo.CookeiCollection = null;
            // The empty value lets the test check that empty parameters are left out of the form
            // body.
            var exchange = await Exchange(url => HttpHelp.PostParams(url, new Dictionary<string, string> { { "user_name", "norle" }, { "empty", "" } }), 200, "sid=abc; Path=/");

            Assert.Equal("{\"code\":1}", exchange.reply);
            // The User-Agent header carries the configured agent string after ToUrlEncodeByBase64,
            // not the plain text.
            Assert.Equal(PublicStatic.NowCommonInfo.UserAgent.ToUrlEncodeByBase64(), exchange.userAgent);
            Assert.Contains("name=\"user_name\"", exchange.body);
            Assert.Contains("norle", exchange.body);
            Assert.DoesNotContain("\"empty\"", exchange.body);
            Assert.Equal("abc", PublicStatic.NowCommonInfo.CookeiCollection["sid"].Value);

            var get = await Exchange(url => HttpHelp.GetString(url), 200, null);
            Assert.Equal("{\"code\":1}", get.reply);
        }

        [Fact]
        public async Task HttpHelp_ReportsFailureAsExceptionTextOrNull()
        {
            // Failure is reported without throwing. A 500 status gives null, while a refused
            // connection to a port nobody listens on gives text containing "Exception".
            var rejected = await Exchange(url => HttpHelp.PostParams(url, null), 500, null);
            Assert.Null(rejected.reply);

            string unreachable = await HttpHelp.GetString("http://127.0.0.1:" + FreePort() + "/");
            Assert.Contains("Exception", unreachable);
        }

        [Fact]
        public async Task HttpHelp_PostFile_SendsReviewTextAndPictureParts()
        {
            var files = new Dictionary<string, NorleDex.Common.Models.PostFile>
            {
                { "pic0", new NorleDex.Common.Models.PostFile { FileBytes = new byte[] { 1, 2, 3 }, ContentType = "image/jpeg", FileName = ".png" } }
            };
            var exchange = await Exchange(url => HttpHelp.PostFile(url, files, new Dictionary<string, string> { { "app_id", "42" }, { "note", "" } }), 200, null);

            Assert.Equal("{\"code\":1}", exchange.reply);
            Assert.Contains("name=\"app_id\"", exchange.body);
            Assert.DoesNotContain("\"note\"", exchange.body);
            // The part's filename joins the dictionary key and FileName: key "pic0" with ".png"
            // gives "pic0.png".
            Assert.Contains("name=pic0; filename=pic0.png", exchange.body);
            Assert.Contains("Content-Type: image/jpeg", exchange.body);
        }

        [Fact]
        public async Task CleanDirectory_DeletesFilesInEveryFolderAndCountsTheirBytes()
        {
            string root = Directory.CreateTempSubdirectory("norledex").FullName;
            string inner = Directory.CreateDirectory(Path.Combine(root, "cache")).FullName;
            File.WriteAllBytes(Path.Combine(root, "a.tmp"), new byte[10]);
            File.WriteAllBytes(Path.Combine(inner, "b.tmp"), new byte[5]);

            // 10 bytes in the root plus 5 in the subfolder give 15. Files are deleted but folders
            // stay, and a missing folder counts 0 instead of throwing.
            Assert.Equal(15, await CommonHelper.CleanDirectory(root));
            Assert.Empty(Directory.GetFiles(root, "*", SearchOption.AllDirectories));
            Assert.True(Directory.Exists(inner));
            Assert.Equal(0, await CommonHelper.CleanDirectory(Path.Combine(root, "missing")));
        }

        [Fact]
        public void UserDataCacheHelper_RoundTripsTheSavedUser()
        {
            // Pointing the user file at a temporary folder leaves the real saved login untouched.
            UserDataCacheHelper.LocalUserInfoFile = Path.Combine(Directory.CreateTempSubdirectory("norledex").FullName, "UserData.dat");

            Assert.True(UserDataCacheHelper.SetClientUsers(new UserData("norle", "p@ss", "login")));
            var user = UserDataCacheHelper.GetClientUsers();

            Assert.Equal("norle", user.UserName);
            Assert.Equal("p@ss", user.Password);
            Assert.Equal("login", user.LoginType);

            UserDataCacheHelper.ClearClientUsers();
            Assert.Null(UserDataCacheHelper.GetClientUsers());
        }

        [Fact]
        public void WallPaperHelper_TickWithoutPicturesEndsTheChainSoStartCanRearm()
        {
            PublicStatic.WallPaperPath = Directory.CreateTempSubdirectory("norledex").FullName;
            File.WriteAllText(Path.Combine(PublicStatic.WallPaperPath, "notes.txt"), "");
            WallPaperHelper.IsRunning = true;
            // TimerCallback is private and static, so it is invoked by reflection with a null
            // state argument.
            var tick = typeof(WallPaperHelper).GetMethod("TimerCallback", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);

            // The folder holds only a text file, so the tick finds no picture. The 5-second Wait
            // fails the test if the callback hangs, and IsRunning must drop to false so that a
            // later start can arm the timer again.
            Assert.True(Task.Run(() => tick.Invoke(null, new object[] { null })).Wait(TimeSpan.FromSeconds(5)));
            Assert.False(WallPaperHelper.IsRunning);
        }

        [Fact]
        public void MD5Encrypt_GivesTheHexDigest()
        {
            // The digest comes back as lowercase hexadecimal.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Utils.MD5Encrypt("abc"));
        }

        [Fact]
        public void DataCacheHelper_ReadsBackWhatItSaved()
        {
            DataCacheHelper.LocalFolder = Directory.CreateTempSubdirectory("norledex").FullName + Path.DirectorySeparatorChar;

            Assert.True(DataCacheHelper.SaveDataStringToLocal("cache.json", "{\"items\":[]}"));
            Assert.Equal("{\"items\":[]}", DataCacheHelper.ReadDataStringFromLocal("cache.json"));
            // A missing file reads as string.Empty, not null.
            Assert.Equal(string.Empty, DataCacheHelper.ReadDataStringFromLocal("missing.json"));
        }
    }
}
