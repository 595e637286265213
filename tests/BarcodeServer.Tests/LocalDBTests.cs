/*
 * Exercises the LocalDB singleton directly: invoices are inserted, looked up, edited, given items
 * and cleared, and BarcodeMaster rows are filtered by each search field. Results are read back
 * with TestEnvironment.Query and @p0 parameters, so the checks look at the stored columns rather
 * than at LocalDB's own reads. All tests use the same database through the singleton. For that
 * reason parallel runs are turned off for the whole assembly, and each test tags its rows with a
 * fresh GUID and filters to them.
 */
using BarcodeServer.Helper;
using BarcodeServer.Models;
using BarcodeServer.Models.Request;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BarcodeServer.Tests
{
    public class LocalDBTests
    {
        [Fact]
        public void InvoicesAndItemsAndMasterFollowTheRulesTheJobsRestOn()
        {
            string udid = Guid.NewGuid().ToString();
            var invoice = new InvoiceModel { InvoiceTitle = "first", InvoiceDate = "2026-01-02", MobileUdid = udid, MobileHeaderId = 7, UserName = "kim", ServerHeaderID = 42, CreateDate = "2026-01-02 10:00:00", Team = "T" };
            int id = LocalDB.Instance.InvoiceInsert(invoice);
            int other = LocalDB.Instance.InvoiceInsert(new InvoiceModel { InvoiceTitle = "other", MobileUdid = udid, MobileHeaderId = 8 });

            // A lookup needs both the UDID and the mobile header number to match. A miss on either
            // one returns -1 rather than throwing.
            Assert.Equal(id, LocalDB.Instance.InvoiceIdSearch(udid, 7));
            Assert.Equal(-1, LocalDB.Instance.InvoiceIdSearch(udid, 9));
            Assert.Equal(-1, LocalDB.Instance.InvoiceIdSearch("unknown", 7));

            // An edit sends placeholders for the link columns; the stored ones stay.
            LocalDB.Instance.InvoiceUpdate(new InvoiceModel { InvoiceId = id, InvoiceTitle = "second", InvoiceDate = "2026-02-03", IsInspection = "Y", MobileUdid = "Z", MobileHeaderId = -1, ServerHeaderID = -1, UserName = "", CreateDate = "2030-01-01 00:00:00", Team = "T" });
            // The edit's title, date and inspection flag are stored. The UDID, header number 7,
            // server id 42, user and creation time keep their inserted values. Integer columns
            // come back as Int64, hence 7L and 42L.
            DataRow row = TestEnvironment.Query("SELECT * FROM Invoice WHERE InvoiceId = @p0", id).Rows[0];
            Assert.Equal(new object[] { "second", "2026-02-03", "Y", udid, 7L, 42L, "kim", "2026-01-02 10:00:00" },
                new[] { row["InvoiceTitle"], row["InvoiceDate"], row["IsInspection"], row["MobileUdid"], row["MobileHeaderId"], row["ServerHeaderID"], row["UserName"], row["CreateDate"] });

            // The same list goes under two invoices, so the test can check that deleting one
            // invoice's items leaves the other's two rows in place.
            var items = new List<InvoiceItemModel> { new InvoiceItemModel { ItemId = "A", OrderQty = 2 }, new InvoiceItemModel { ItemId = "B" } };
            Assert.True(LocalDB.Instance.InvoiceItemInsert(id, items));
            Assert.True(LocalDB.Instance.InvoiceItemInsert(other, items));
            LocalDB.Instance.InvoiceItemDelete(id);
            Assert.Empty(TestEnvironment.Query("SELECT * FROM InvoiceItem WHERE InvoiceId = @p0", id).Rows);
            Assert.Equal(2, TestEnvironment.Query("SELECT * FROM InvoiceItem WHERE InvoiceId = @p0", other).Rows.Count);

            string tag = Guid.NewGuid().ToString("N");
            TestEnvironment.Query(@"INSERT INTO BarcodeMaster (Barcode, BarcodeName, Category, Location, AlterQty, IsUse, Team) VALUES
                    (@p0 || '1', 'apple', 'fruit', 'A1', 3, 'Y', 'T1'), (@p0 || '2', 'pear', 'fruit', 'B2', 0, 'N', 'T1'),
                    (@p0 || '3', 'green apple', 'veg', 'A3', 0, 'Y', 'T2')", tag);
            // Keeps only barcodes that start with this run's tag and strips the tag. That way "1",
            // "2" and "3" name the three seeded rows, and rows from other tests don't count.
            string[] Select(BarcodeMasterGetReq param, string team = "") =>
                LocalDB.Instance.BarcodeMasterSelect(param, team).Rows.Cast<DataRow>().Select(r => (string)r["Barcode"]).Where(b => b.StartsWith(tag)).Select(b => b.Substring(tag.Length)).ToArray();
            Assert.Equal(new[] { "1", "2", "3" }, Select(new BarcodeMasterGetReq { Barcode = tag }));
            // Name matching is partial: "apple" finds both "apple" and "green apple". Likewise,
            // Location "A" finds A1 and A3 but not B2.
            Assert.Equal(new[] { "1", "3" }, Select(new BarcodeMasterGetReq { BarcodeName = "apple" }));
            Assert.Equal(new[] { "3" }, Select(new BarcodeMasterGetReq { Category = "veg" }));
            Assert.Equal(new[] { "1", "3" }, Select(new BarcodeMasterGetReq { Location = "A" }));
            // Empty strings act as no filter, so only IsUse = 'Y' narrows the result, to rows 1
            // and 3.
            Assert.Equal(new[] { "1", "3" }, Select(new BarcodeMasterGetReq { IsUse = "Y", Barcode = "", BarcodeName = "" }));
            // The team argument narrows to T1's two rows, whatever their IsUse.
            Assert.Equal(new[] { "1", "2" }, Select(new BarcodeMasterGetReq(), "T1"));
            Assert.Equal(3L, LocalDB.Instance.BarcodeMasterSelect(new BarcodeMasterGetReq { Barcode = tag + "1" }, "").Rows[0]["AlterQty"]);
        }
    }
}
