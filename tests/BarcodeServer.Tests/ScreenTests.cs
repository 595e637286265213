/*
 * Drives FormMain and its child windows on the UI thread against the local database, the way a
 * user clicks through them. Before each test, IsTeam is set to "N" and a new FormMain is shown. A
 * dialog is handled by a callback registered with WhenShown before the click that opens it, and
 * message boxes are answered through WhenMessageShown. Results are checked in the invoice list and
 * in the Invoice and BarcodeMaster tables, and some private state is reached by reflection, such
 * as GenerateBarcode's barcode object.
 */
using BarcodeServer.Helper;
using BarcodeServer.Models;
using Microsoft.Win32;
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace BarcodeServer.Tests
{
    /// <summary>The screens as a person reaches them: FormMain shown, with the invoice list it opens.</summary>
    public class ScreenTests : IDisposable
    {
        /// <summary>
        /// Created in the constructor and disposed in Dispose, both on the UI thread, so every test
        /// starts from a freshly shown form.
        /// </summary>
        private FormMain _main;

        public ScreenTests()
        {
            // Written before FormMain is shown, so the form opens with IsTeam already set to "N".
            Registry.SetValue(TestEnvironment.Key, "IsTeam", "N");
            TestEnvironment.OnUiThread(() => _main = TestEnvironment.ShowMain());
        }

        // Disposing, unlike closing, leaves the socket listener running for the other tests.
        public void Dispose() => TestEnvironment.OnUiThread(_main.Dispose);

        /// <summary>
        /// The invoice list FormMain opens as an MDI child; Single throws if there is none or more
        /// than one.
        /// </summary>
        private FormInvoice Invoices => _main.MdiChildren.OfType<FormInvoice>().Single();

        private DataRow[] Listed(string title) => TestEnvironment.Listed(_main, title);

        [Fact]
        public void ANewHeaderIsSavedAndListed()
        {
            TestEnvironment.OnUiThread(() =>
            {
                string title = Guid.NewGuid().ToString();
                FormHeader header = null;
                // SaveHeader fills and saves the dialog when it appears. The callback keeps the
                // dialog so the test can check that saving disposed it.
                TestEnvironment.SaveHeader(title, shown => header = shown);
                _main.newToolStripButton.PerformClick();

                Assert.True(header.IsDisposed);
                Assert.Single(Listed(title));
                DataRow row = TestEnvironment.Query("SELECT * FROM Invoice WHERE InvoiceTitle = @p0", title).Rows[0];
                // A header created on screen gets today's date in yyyy-MM-dd form, UDID "Z", -1
                // for both link ids and IsInspection "N". These are the same placeholders that an
                // update leaves out of the stored links.
                Assert.Equal(new object[] { DateTime.Today.ToString("yyyy-MM-dd"), "Z", -1L, -1L, "N" },
                    new[] { row["InvoiceDate"], row["MobileUdid"], row["MobileHeaderId"], row["ServerHeaderID"], row["IsInspection"] });
            });
        }

        [Fact]
        public void EditingTheSelectedHeaderKeepsItsDateAndLinks()
        {
            TestEnvironment.OnUiThread(() =>
            {
                string title = Guid.NewGuid().ToString();
                // Inserted with real link values so the edit can be shown not to overwrite them.
                // The search click reloads the list so the row appears in it.
                int id = LocalDB.Instance.InvoiceInsert(new InvoiceModel { InvoiceTitle = title, InvoiceDate = "2026-01-05", MobileUdid = "scanner", MobileHeaderId = 3, ServerHeaderID = 9, IsInspection = "Y", CreateDate = "2026-01-05 08:00:00" });
                _main.searchToolStripButton.PerformClick();
                TestEnvironment.EditHeader(_main, title, title + " edited");

                Assert.Empty(Listed(title));
                DataRow row = Assert.Single(Listed(title + " edited"));
                // Same InvoiceId as inserted, so the edit updated the row in place and did not
                // replace it with a new one.
                Assert.Equal(new object[] { (long)id, "2026-01-05", "scanner", 3L, 9L, "Y" },
                    new[] { row["InvoiceId"], row["InvoiceDate"], row["MobileUdid"], row["MobileHeaderId"], row["ServerHeaderID"], row["IsInspection"] });
            });
        }

        [Fact]
        public void AnEmptyTitleSavesNothing()
        {
            TestEnvironment.OnUiThread(() =>
            {
                // Counted first so the test can show that the cancelled save added no row.
                long before = (long)TestEnvironment.Query("SELECT COUNT(*) FROM Invoice").Rows[0][0];
                bool warned = false;
                TestEnvironment.WhenShown<FormHeader>(header =>
                {
                    // The warning leaves the dialog open, so it is closed here.
                    TestEnvironment.WhenMessageShown(() => { warned = true; header.Close(); });
                    // The title is left empty, so Save raises the warning instead of storing
                    // anything.
                    TestEnvironment.Find<Button>(header, "buttonSave").PerformClick();
                });
                _main.newToolStripButton.PerformClick();

                Assert.True(warned);
                Assert.Equal(before, (long)TestEnvironment.Query("SELECT COUNT(*) FROM Invoice").Rows[0][0]);
            });
        }

        [Fact]
        public void TheToolbarMirrorsTheInvoiceListsFlags()
        {
            TestEnvironment.OnUiThread(() =>
            {
                // The order is search, save, new, edit, delete, download; the expected arrays
                // follow it.
                ToolStripButton[] buttons = { _main.searchToolStripButton, _main.saveToolStripButton, _main.newToolStripButton, _main.editToolStripButton, _main.deleteToolStripButton, _main.downloadToolStripButton };
                bool[] Enabled() => buttons.Select(b => b.Enabled).ToArray();
                Assert.Equal(new[] { true, false, true, true, false, false }, Enabled());

                // A setter that does not change its flag leaves a button changed elsewhere as it is; TopButtonStateChange mends it.
                _main.deleteToolStripButton.Enabled = true;
                // The flag is already false, so its setter does not touch the button, and the
                // button stays enabled.
                Invoices.IsEnabledDelete = false;
                Assert.True(_main.deleteToolStripButton.Enabled);
                Invoices.TopButtonStateChange();
                Assert.Equal(new[] { true, false, true, true, false, false }, Enabled());

                // ControlsEnable overrides the flags: false turns all six buttons off and true
                // turns all six on.
                Invoices.ControlsEnable(false);
                Assert.Equal(new bool[6], Enabled());
                Invoices.ControlsEnable(true);
                Assert.Equal(Enumerable.Repeat(true, 6), Enabled());
            });
        }

        [Fact]
        public void APastedBlockIsSavedIntoTheBarcodeMasterOncePerBarcode()
        {
            TestEnvironment.OnUiThread(() =>
            {
                // The pasted rows take this team value, which shows up as the last stored column.
                Registry.SetValue(TestEnvironment.Key, "Team", "T");
                string tag = Guid.NewGuid().ToString("N");
                // This run's master rows, sorted by barcode, so index 0 holds tag1 and index 1
                // holds tag2.
                DataRow[] Master() => LocalDB.Instance.BarcodeMasterSelect(new Models.Request.BarcodeMasterGetReq { Barcode = tag }, "").Rows.Cast<DataRow>().OrderBy(r => r["Barcode"]).ToArray();
                void Paste(string text)
                {
                    TestEnvironment.WhenShown<FormImportPaste>(paste =>
                    {
                        // An empty handler dismisses the message shown after Apply.
                        TestEnvironment.WhenMessageShown(() => { });
                        paste.textBox1.Text = text;
                        TestEnvironment.Find<Button>(paste, "btnApply").PerformClick();
                    });
                    TestEnvironment.Find<ToolStrip>(_main, "toolStrip").Items["importToolStripButton"].PerformClick();
                }

                // Columns are tab-separated in the order barcode, name, category, location,
                // comment, alternate barcode, quantity, info. A line with no barcode and a blank
                // line add nothing. A short line such as tag2's fills the missing text columns
                // with "" and the quantity with 0.
                Paste($"{tag}1\tapple\tfruit\tA1\tnote\talt\t6\tinfo\r\n\tno barcode\r\n\r\n{tag}2\tpear\r\n");
                DataRow[] rows = Master();
                // Skip(1) drops the row's first column. Every pasted row is stored with IsUse "Y"
                // and the team.
                Assert.Equal(new object[] { tag + "1", "apple", "fruit", "A1", "note", "alt", 6L, "info", "Y", "T" }, rows[0].ItemArray.Skip(1));
                Assert.Equal(new object[] { tag + "2", "pear", "", "", "", "", 0L, "", "Y", "T" }, rows[1].ItemArray.Skip(1));
                Assert.Equal(2, rows.Length);

                // A paste of a barcode that already exists updates that row and adds no new one. A
                // quantity of "x" is stored as 0.
                Paste($"{tag}2\tnashi\tfruit\tB1\t\t\tx");
                rows = Master();
                Assert.Equal(2, rows.Length);
                Assert.Equal(new object[] { "nashi", "B1", 0L }, new[] { rows[1]["BarcodeName"], rows[1]["Location"], rows[1]["AlterQty"] });
            });
        }

        [Fact]
        public void TheQrCodeWindowShowsAValidSymbolOfTheServersAddress()
        {
            TestEnvironment.OnUiThread(() =>
            {
                bool valid = false;
                string address = null;
                TestEnvironment.WhenShown<GenerateBarcode>(window =>
                {
                    // The barcode object is a private field, so it is read by reflection to check
                    // that CreateBarcode produced a valid symbol.
                    var barcode = (ZintNet.ZintNetLib)typeof(GenerateBarcode).GetField("myBarcode", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(window);
                    valid = barcode.IsValid;
                    address = window.barcodeData;
                    window.Close();
                });
                TestEnvironment.Find<ToolStrip>(_main, "toolStrip").Items["qrCodeToolStripButton"].PerformClick();

                Assert.True(valid);
                // The window encodes an IPv4 address.
                Assert.True(System.Net.IPAddress.TryParse(address, out var ip) && ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
            });
        }
    }
}
