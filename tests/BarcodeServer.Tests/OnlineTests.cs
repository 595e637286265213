/*
 * Runs the online-service jobs against an HTTP API that BarcodeApi.Program starts for each test on
 * a free local port. It is seeded with two teams written as "team:key:password". The constructor
 * points GlobalSetting.ApiUri at that listener and writes the first team's name, key and IsTeam
 * flag under TestEnvironment.Key, so AzureFunctionService calls go out as that team; Dispose
 * closes the listener. Some tests drive FormMain on the UI thread, and others call the service
 * singleton and check its reply codes: "00" for success, "401" for a wrong key, "99" when nothing
 * answers.
 */
using BarcodeServer.Models;
using BarcodeServer.Models.Request;
using BarcodeServer.Services;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace BarcodeServer.Tests
{
    /// <summary>The jobs that run through the online service, against a fresh stand-in of it for each test.</summary>
    public class OnlineTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new class instance per test, so each test gets its own listener with no
        /// headers, items or master rows from the others.
        /// </summary>
        private readonly HttpListener _api;
        /// <summary>
        /// No call here is ever cancelled.
        /// </summary>
        private readonly CancellationToken _token = CancellationToken.None;

        public OnlineTests()
        {
            // A fresh free port keeps this listener from clashing with one left by another test.
            string uri = $"http://127.0.0.1:{TestEnvironment.FreePort()}/";
            _api = BarcodeApi.Program.Start(uri, new[] { "Shop A:key 1:pw 1", "Other:key 2:pw 2" });
            GlobalSetting.Instance.ApiUri = uri;
            SetTeam("Shop A", "key 1", "Y");
        }

        public void Dispose() => _api.Close();

        private static AzureFunctionService Service => AzureFunctionService.Instance;

        /// <summary>
        /// Overwrites the three values the service sends as its team identity; the 401 test uses it
        /// to swap in a wrong key.
        /// </summary>
        private static void SetTeam(string team, string accessKey, string isTeam)
        {
            Registry.SetValue(TestEnvironment.Key, "Team", team);
            Registry.SetValue(TestEnvironment.Key, "AccessKey", accessKey);
            Registry.SetValue(TestEnvironment.Key, "IsTeam", isTeam);
        }

        /// <summary>
        /// Reads the four stored values in a fixed order, with AdminPassword at index 2. A missing
        /// value reads as "".
        /// </summary>
        private static string[] Stored() =>
            new[] { "Team", "AccessKey", "AdminPassword", "IsTeam" }.Select(name => (string)Registry.GetValue(TestEnvironment.Key, name, "")).ToArray();

        [Fact]
        public void ATeamLogsInWithItsKeyAndPasswordAndLogsOut() => TestEnvironment.OnUiThread(() =>
        {
            FormMain main = TestEnvironment.ShowMain();
            string shownPassword = null;
            // Opens the team dialog from the toolbar, fills in the fields and clicks the named
            // button, then pumps messages until the message that follows the click has been
            // answered. Answering that message closes the dialog. shownPassword keeps what the
            // password box held when the dialog opened, before it is overwritten.
            void TeamSetting(string team, string accessKey, string password, string button)
            {
                bool answered = false;
                TestEnvironment.WhenShown<FormTeamSettings>(settings =>
                {
                    // Under Xvfb no window manager activates the window, so its Activated handler is raised here.
                    typeof(Form).GetMethod("OnActivated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(settings, new object[] { EventArgs.Empty });
                    shownPassword = TestEnvironment.Find<TextBox>(settings, "txtAdminPassword").Text;
                    TestEnvironment.Find<TextBox>(settings, "txtTeamName").Text = team;
                    TestEnvironment.Find<TextBox>(settings, "txtTeamAccessKey").Text = accessKey;
                    TestEnvironment.Find<TextBox>(settings, "txtAdminPassword").Text = password;
                    // Registered before the click because the click is what raises the message
                    // that ends the round.
                    TestEnvironment.WhenMessageShown(() => { answered = true; settings.Close(); });
                    TestEnvironment.Find<Button>(settings, button).PerformClick();
                });
                TestEnvironment.Find<ToolStrip>(main, "toolStrip").Items["teamToolStripButton"].PerformClick();
                // Keeps the UI message loop running, so the dialog's handlers and the service call
                // can finish before the stored values are checked.
                TestEnvironment.PumpUntil(() => answered);
            }

            TeamSetting("Shop A", "key 1", "pw 1", "btnLogin");
            // A good login stores the team, the key and IsTeam "Y". Index 2 is skipped because the
            // password is not stored as typed, as the next line checks.
            Assert.Equal(new[] { "Shop A", "key 1", "Y" }, Stored().Where((value, i) => i != 2));
            Assert.DoesNotContain("pw 1", Stored()[2]);

            TeamSetting("Shop A", "key 1", "wrong", "btnLogin");
            // On reopening, the dialog shows the stored password as its original text, even though
            // the registry does not hold it in that form.
            Assert.Equal("pw 1", shownPassword);
            // A rejected password clears all three text values and sets IsTeam to "N".
            Assert.Equal(new[] { "", "", "", "N" }, Stored());

            TeamSetting("Other", "key 2", "pw 2", "btnLogin");
            // Logging in as the second team and then out ends in the same cleared state as a
            // failed login.
            TeamSetting("Other", "key 2", "pw 2", "btnTeamLogout");
            Assert.Equal(new[] { "", "", "", "N" }, Stored());
            main.Dispose();
        });

        [Fact]
        public async Task ANewHeaderIsSentThenItsEditReplacesIt()
        {
            string title = Guid.NewGuid().ToString();
            int serverId = 0;
            TestEnvironment.OnUiThread(() =>
            {
                FormMain main = TestEnvironment.ShowMain();
                TestEnvironment.SaveHeader(title);
                main.newToolStripButton.PerformClick();
                // The dialog stays open until the service has answered and the header is stored.
                serverId = Convert.ToInt32(Assert.Single(TestEnvironment.Listed(main, title))["ServerHeaderID"]);

                TestEnvironment.EditHeader(main, title, title + " edited");
                Assert.Equal(serverId, Convert.ToInt32(Assert.Single(TestEnvironment.Listed(main, title + " edited"))["ServerHeaderID"]));
                main.Dispose();
            });

            // IsTeamAdmin lists the whole team's headers rather than one user's. A single header
            // proves the edit replaced the first one instead of adding another.
            var headers = (await Service.GetBarcodeHeader(new BarcodeHeaderGetReq { IsTeamAdmin = true }, _token)).BarcodeHeaders;
            Assert.Equal(serverId, Assert.Single(headers).ServerHeaderID);
            Assert.Equal(title + " edited", headers[0].Title);
        }

        [Fact]
        public async Task HeadersAreSetFoundByDateAndUserAndDeleted()
        {
            // ServerHeaderID -1 asks the service for a new header; Id is the server id it
            // assigned.
            async Task<int> Set(string title, string date, string user) =>
                (await Service.SetBarcodeHeader(new BarcodeHeaderSetReq { BarcodeHeader = new BarcodeHeaderModel { Title = title, HeaderDate = date, User = user, ServerHeaderID = -1 } }, _token)).Id;
            async Task<string[]> Get(BarcodeHeaderGetReq request) =>
                (await Service.GetBarcodeHeader(request, _token)).BarcodeHeaders.Select(h => h.Title).OrderBy(t => t).ToArray();
            int may = await Set("may", "2026-05-01", "kim");
            int june = await Set("june", "2026-06-01", "lee");
            Assert.NotEqual(may, june);

            // Without IsTeamAdmin the User filter applies and returns only that user's header.
            Assert.Equal(new[] { "may" }, await Get(new BarcodeHeaderGetReq { User = "kim" }));
            // Both date bounds are inclusive: bounds equal to the two header dates return both
            // headers. Moving DateFrom one day later drops the first header, and an earlier DateTo
            // drops the second.
            Assert.Equal(new[] { "june", "may" }, await Get(new BarcodeHeaderGetReq { IsTeamAdmin = true, DateFrom = "2026-05-01", DateTo = "2026-06-01" }));
            Assert.Equal(new[] { "june" }, await Get(new BarcodeHeaderGetReq { IsTeamAdmin = true, DateFrom = "2026-05-02" }));
            Assert.Equal(new[] { "may" }, await Get(new BarcodeHeaderGetReq { IsTeamAdmin = true, DateTo = "2026-05-31" }));

            var delete = new BarcodeHeaderDelReq { BarcodeHeader = new BarcodeHeaderModel { ServerHeaderID = may } };
            // "00" is success. Deleting the same id a second time fails, so deletion is checked
            // against headers that exist.
            Assert.Equal("00", (await Service.DelBarcodeHeader(delete, _token)).Code);
            Assert.Equal(new[] { "june" }, await Get(new BarcodeHeaderGetReq { IsTeamAdmin = true }));
            Assert.NotEqual("00", (await Service.DelBarcodeHeader(delete, _token)).Code);
        }

        [Fact]
        public async Task ItemsAreSetReplacedFoundAndDeleted()
        {
            int header = (await Service.SetBarcodeHeader(new BarcodeHeaderSetReq { BarcodeHeader = new BarcodeHeaderModel { Title = "h", ServerHeaderID = -1 } }, _token)).Id;
            // Both items are new, so the reply gives each one a ServerLineID, in the order sent.
            var set = await Service.SetBarcodeItems(new BarcodeItemsSetReq { ServerHeaderID = header, BarcodeItems = new List<BarcodeItemsModel> { new BarcodeItemsModel { Barcode = "A" }, new BarcodeItemsModel { Barcode = "B" } } }, _token);
            Assert.Equal(2, set.ResultCount);
            int lineA = set.BarcodeItems[0].ServerLineID;

            // The item that carries lineA replaces that line in place, and C, which has no line
            // id, is added. B is untouched, so a set merges into the header's items rather than
            // replacing the list: A2, B, C.
            await Service.SetBarcodeItems(new BarcodeItemsSetReq { ServerHeaderID = header, BarcodeItems = new List<BarcodeItemsModel> { new BarcodeItemsModel { Barcode = "A2", ServerLineID = lineA }, new BarcodeItemsModel { Barcode = "C" } } }, _token);
            async Task<string[]> Get() => (await Service.GetBarcodeItems(new BarcodeItemsGetReq { ServerHeaderID = header }, _token)).BarcodeItems.Select(i => i.Barcode).ToArray();
            Assert.Equal(new[] { "A2", "B", "C" }, await Get());

            await Service.DelBarcodeItems(new BarcodeItemsDelReq { ServerHeaderID = header, BarcodeItems = new List<BarcodeItemsModel> { new BarcodeItemsModel { ServerLineID = lineA } } }, _token);
            Assert.Equal(new[] { "B", "C" }, await Get());
            // An unknown header id gets a failure code rather than an exception.
            Assert.NotEqual("00", (await Service.SetBarcodeItems(new BarcodeItemsSetReq { ServerHeaderID = -5, BarcodeItems = new List<BarcodeItemsModel>() }, _token)).Code);
        }

        [Fact]
        public async Task TheMasterIsSetReplacedFoundAndDeleted()
        {
            var set = await Service.SetBarcodeMaster(new BarcodeMasterSetReq { BarcodeModelSet = new List<BarcodeModel> { new BarcodeModel { Barcode = "1" }, new BarcodeModel { Barcode = "2" } } }, _token);
            int[] ids = set.BarcodeModels.Select(b => b.ServerID).ToArray();

            // One request updates the first row by its ServerID, adds "3" and deletes the second
            // row. Both the reply and a later read show the result: "1b" and "3".
            set = await Service.SetBarcodeMaster(new BarcodeMasterSetReq
            {
                BarcodeModelSet = new List<BarcodeModel> { new BarcodeModel { Barcode = "1b", ServerID = ids[0] }, new BarcodeModel { Barcode = "3" } },
                BarcodeModelDel = new List<BarcodeModel> { new BarcodeModel { ServerID = ids[1] } }
            }, _token);
            Assert.Equal(new[] { "1b", "3" }, set.BarcodeModels.Select(b => b.Barcode));
            Assert.Equal(new[] { "1b", "3" }, (await Service.GetBarcodeMaster(_token)).BarcodeModels.Select(b => b.Barcode));

            await Service.DelBarcodeMaster(new BarcodeMasterDelReq { BarcodeModels = new List<BarcodeModel> { new BarcodeModel { ServerID = ids[0] } } }, _token);
            Assert.Equal(new[] { "3" }, (await Service.GetBarcodeMaster(_token)).BarcodeModels.Select(b => b.Barcode));
        }

        [Fact]
        public void RequestBodiesUseCamelCaseNames()
        {
            using (var stream = new System.IO.MemoryStream())
            {
                // Reading the property constructs the singleton, whose constructor sets the
                // serializer settings. Without it, the static SerializeJsonIntoStream would depend
                // on some other test having built the service first.
                Service.ToString(); // the service's constructor sets the serializer's settings
                BaseHttpService.SerializeJsonIntoStream(new BarcodeHeaderSetReq { BarcodeHeader = new BarcodeHeaderModel { Title = "t" } }, stream);
                Assert.Contains("\"barcodeHeader\"", System.Text.Encoding.UTF8.GetString(stream.ToArray()));
            }
        }

        [Fact]
        public async Task AWrongKeyGets401AndAnUnreachableServiceGets99()
        {
            // Same team, wrong key: the API answers 401, and that code is passed through.
            SetTeam("Shop A", "wrong", "Y");
            Assert.Equal("401", (await Service.GetBarcodeMaster(_token)).Code);

            // A freshly picked free port has nothing listening on it, so the request fails and the
            // service reports "99" instead of throwing.
            GlobalSetting.Instance.ApiUri = $"http://127.0.0.1:{TestEnvironment.FreePort()}/";
            Assert.Equal("99", (await Service.GetBarcodeMaster(_token)).Code);
        }
    }
}
