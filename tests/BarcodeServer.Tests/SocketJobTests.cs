/*
 * Plays the scanner's side of the socket protocol against the app's TCP listener and checks both
 * the JSON reply and the rows written. A packet is a flat JSON object of string fields. The header
 * and items are JSON strings inside it, and Send adds the EOF field to every packet. The server
 * replies once and closes the connection, so Send reads to the end of the stream. Rows are found
 * by a fresh UDID or GUID tag because the database holds rows from other tests.
 */
using BarcodeServer.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace BarcodeServer.Tests
{
    /// <summary>Each job as a scanner does it: one packet over TCP, one reply, then the database.</summary>
    public class SocketJobTests
    {
        /// <summary>
        /// Each test makes sure the listener is running before it connects.
        /// </summary>
        public SocketJobTests() => TestEnvironment.StartListener();

        private static Dictionary<string, string> Send(Dictionary<string, string> packet)
        {
            packet["EOF"] = "<EOF>";
            using (var client = new TcpClient("127.0.0.1", TestEnvironment.Port))
            {
                NetworkStream stream = client.GetStream();
                // The whole packet goes out in one Write. The server still has to read until the
                // EOF field, as the long-packet test checks.
                byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(packet));
                stream.Write(bytes, 0, bytes.Length);
                // The server closes the connection after its reply.
                return JsonConvert.DeserializeObject<Dictionary<string, string>>(new StreamReader(stream).ReadToEnd());
            }
        }

        /// <summary>
        /// Builds one header with ID 5, which is stored as MobileHeaderId. It also builds itemCount
        /// items, B1 to Bn, where item i has quantity i.
        /// </summary>
        private static Dictionary<string, string> Push(string udid, string title, int itemCount)
        {
            var header = new BarcodeHeaderModel { ID = 5, Title = title, HeaderDate = "2026-03-04", CreateDate = new DateTime(2026, 3, 4, 9, 0, 0), IsInspection = "Y", Team = "T" };
            var items = Enumerable.Range(1, itemCount).Select(i => new BarcodeItemsModel { Barcode = "B" + i, BarcodeName = "item " + i, OrderQty = i, Location = "L", ScanDate = "2026-03-04 09:00:00" });
            return Send(new Dictionary<string, string> { { "CMD", "PUSH" }, { "UDID", udid }, { "HEADER", JsonConvert.SerializeObject(header) }, { "ITEM", JsonConvert.SerializeObject(items) }, { "USER_NAME", "lee" } });
        }

        /// <summary>
        /// Returns this UDID's invoices and the number of item rows under them.
        /// </summary>
        private static (System.Data.DataRowCollection invoices, int items) Stored(string udid)
        {
            var invoices = TestEnvironment.Query("SELECT * FROM Invoice WHERE MobileUdid = @p0", udid).Rows;
            return (invoices, TestEnvironment.Query("SELECT * FROM InvoiceItem WHERE InvoiceId IN (SELECT InvoiceId FROM Invoice WHERE MobileUdid = @p0)", udid).Rows.Count);
        }

        [Fact]
        public void PushInsertsTheBatchThenUpdatesItAndReplacesItsItems()
        {
            string udid = Guid.NewGuid().ToString();
            Assert.Equal("SUCCESS", Push(udid, "first", 3)["RESULT"]);
            var (invoices, items) = Stored(udid);
            Assert.Single(invoices);
            // The header's CreateDate is stored as text in yyyy-MM-dd HH:mm:ss form, and USER_NAME
            // goes into UserName.
            Assert.Equal(new object[] { "first", "2026-03-04", 5L, "lee", "2026-03-04 09:00:00", "Y" },
                new[] { invoices[0]["InvoiceTitle"], invoices[0]["InvoiceDate"], invoices[0]["MobileHeaderId"], invoices[0]["UserName"], invoices[0]["CreateDate"], invoices[0]["IsInspection"] });
            Assert.Equal(3, items);

            // The same UDID and header ID 5 match the stored invoice. The push therefore updates
            // it and replaces its three items with one.
            var reply = Push(udid, "second", 1);
            Assert.Equal(new[] { "RESPONSE", "SUCCESS" }, new[] { reply["CMD"], reply["RESULT"] });
            (invoices, items) = Stored(udid);
            Assert.Single(invoices);
            Assert.Equal("second", invoices[0]["InvoiceTitle"]);
            Assert.Equal(1, items);
        }

        [Fact]
        public void PullBarcodeMasterReturnsOnlyTheRowsInUse()
        {
            string tag = Guid.NewGuid().ToString("N");
            TestEnvironment.Query(@"INSERT INTO BarcodeMaster (Barcode, BarcodeName, Category, Location, Comment, AlterBarcode, AlterQty, AddInfo, IsUse, Team)
                                    VALUES (@p0 || 'Y', 'apple', 'fruit', 'A1', 'c', 'alt', 6, 'info', 'Y', 'T'), (@p0 || 'N', 'pear', 'fruit', 'A2', '', '', 0, '', 'N', 'T')", tag);

            // PULL_BM needs no field besides CMD and the EOF field Send adds.
            var reply = Send(new Dictionary<string, string> { { "CMD", "PULL_BM" } });

            Assert.Equal("PULL_BM_RESULT", reply["CMD"]);
            var row = Assert.Single(JsonConvert.DeserializeObject<List<BarcodeModel>>(reply["BARCODE_MASTER"]), b => b.Barcode.StartsWith(tag));
            // Only the row with IsUse "Y" comes back, with every column intact. Its ServerID
            // equals its ID.
            Assert.Equal(new object[] { tag + "Y", "apple", "fruit", "A1", "c", "alt", 6, "info", "Y", "T", row.ID },
                new object[] { row.Barcode, row.BarcodeName, row.Category, row.Location, row.Comment, row.AlterBarcode, row.AlterQty, row.AddInfo, row.IsUse, row.Team, row.ServerID });
        }

        [Fact]
        public void APacketThatCannotBeHandledGetsAnErrorReply()
        {
            // HEADER is not JSON, so the job fails, and the server still answers with RESPONSE and
            // an ERROR- result.
            var reply = Send(new Dictionary<string, string> { { "CMD", "PUSH" }, { "UDID", "u" }, { "HEADER", "not json" }, { "ITEM", "[]" } });

            Assert.Equal("RESPONSE", reply["CMD"]);
            Assert.StartsWith("ERROR-", reply["RESULT"]);
        }

        [Fact]
        public void APacketLongerThanOneReadIsStoredWhole()
        {
            string udid = Guid.NewGuid().ToString();
            // 400 items make the packet longer than one read, so all 400 being stored shows that
            // the server joins the reads before parsing.
            Assert.Equal("SUCCESS", Push(udid, "long", 400)["RESULT"]);
            Assert.Equal(400, Stored(udid).items);
        }
    }
}
