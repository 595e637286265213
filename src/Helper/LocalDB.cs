/*
 * The program's local database: an SQLite file BarcodeServer.db in the program's folder. Invoice
 * holds the batch headers (made here or pushed by scanners), InvoiceItem their scanned items and
 * BarcodeMaster the master list that scanners pull. The tables are created when missing, and each
 * call opens its own connection, so the socket listener's threads and the forms can share it.
 */
using BarcodeServer.Models;
using BarcodeServer.Models.Request;
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace BarcodeServer.Helper
{
    public class LocalDB
    {
        public static LocalDB Instance { get; } = new LocalDB();

        private readonly string _connectionString;

        public LocalDB()
        {
            _connectionString = new SqliteConnectionStringBuilder
            {
                DataSource = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BarcodeServer.db")
            }.ToString();

            Execute(@"CREATE TABLE IF NOT EXISTS Invoice (
                        InvoiceId INTEGER PRIMARY KEY AUTOINCREMENT, InvoiceDate TEXT, InvoiceTitle TEXT,
                        MobileUdid TEXT, MobileHeaderId INTEGER, UserName TEXT, IsInspection TEXT, IsUse TEXT,
                        ServerHeaderID INTEGER, CreateDate TEXT, Team TEXT);
                      CREATE TABLE IF NOT EXISTS InvoiceItem (
                        ID INTEGER PRIMARY KEY AUTOINCREMENT, InvoiceId INTEGER, ItemId TEXT, ItemNm TEXT,
                        OrderQty REAL, ScanQty REAL, InstructQty REAL, Location TEXT, ExpiryDate TEXT,
                        Comment TEXT, CreateDate TEXT, ModifyDate TEXT, ScanDate TEXT);
                      CREATE TABLE IF NOT EXISTS BarcodeMaster (
                        ID INTEGER PRIMARY KEY AUTOINCREMENT, Barcode TEXT, BarcodeName TEXT, Category TEXT,
                        Location TEXT, Comment TEXT, AlterBarcode TEXT, AlterQty INTEGER NOT NULL DEFAULT 0,
                        AddInfo TEXT, IsUse TEXT, Team TEXT);");
        }

        public int InvoiceIdSearch(string udid, int mobileHeaderId)
        {
            object id = Execute("SELECT InvoiceId FROM Invoice WHERE MobileUdid = @p0 AND MobileHeaderId = @p1", udid, mobileHeaderId);
            return id == null ? -1 : Convert.ToInt32(id);
        }

        public int InvoiceInsert(InvoiceModel invoice)
        {
            return Convert.ToInt32(Execute(@"INSERT INTO Invoice (InvoiceDate, InvoiceTitle, MobileUdid, MobileHeaderId, UserName,
                                               IsInspection, IsUse, ServerHeaderID, CreateDate, Team)
                                             VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9);
                                             SELECT last_insert_rowid();",
                invoice.InvoiceDate, invoice.InvoiceTitle, invoice.MobileUdid, invoice.MobileHeaderId, invoice.UserName,
                invoice.IsInspection, invoice.IsUse, invoice.ServerHeaderID, invoice.CreateDate, invoice.Team));
        }

        /// <summary>
        /// The link columns (MobileUdid, MobileHeaderId, ServerHeaderID), UserName and CreateDate
        /// keep their stored values: an edit made here sends placeholders for them.
        /// </summary>
        public void InvoiceUpdate(InvoiceModel invoice)
        {
            Execute("UPDATE Invoice SET InvoiceTitle = @p0, InvoiceDate = @p1, IsInspection = @p2, IsUse = @p3, Team = @p4 WHERE InvoiceId = @p5",
                invoice.InvoiceTitle, invoice.InvoiceDate, invoice.IsInspection, invoice.IsUse, invoice.Team, invoice.InvoiceId);
        }

        public void InvoiceItemDelete(int invoiceId)
        {
            Execute("DELETE FROM InvoiceItem WHERE InvoiceId = @p0", invoiceId);
        }

        /// <summary>
        /// Stores all the items in one transaction: true when every item was stored, false (and
        /// nothing stored) when one failed.
        /// </summary>
        public bool InvoiceItemInsert(int invoiceId, List<InvoiceItemModel> items)
        {
            using (SqliteConnection connection = Open())
            using (SqliteTransaction transaction = connection.BeginTransaction())
            {
                try
                {
                    foreach (InvoiceItemModel item in items)
                    {
                        Command(connection, @"INSERT INTO InvoiceItem (InvoiceId, ItemId, ItemNm, OrderQty, ScanQty, InstructQty, Location,
                                                ExpiryDate, Comment, CreateDate, ModifyDate, ScanDate)
                                              VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11)",
                            invoiceId, item.ItemId, item.ItemNm, item.OrderQty, item.ScanQty, item.InstructQty, item.Location,
                            item.ExpiryDate, item.Comment, item.CreateDate, item.ModifyDate, item.ScanDate).ExecuteNonQuery();
                    }
                    transaction.Commit();
                    return true;
                }
                catch (SqliteException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// The invoices in use, newest first, with the columns of InvoiceModel.
        /// </summary>
        public DataTable InvoiceSelect()
        {
            return Select(@"SELECT InvoiceId, InvoiceDate, InvoiceTitle, MobileUdid, MobileHeaderId, UserName, IsInspection, IsUse,
                              ServerHeaderID, CreateDate, Team FROM Invoice WHERE IsUse = @p0 ORDER BY InvoiceId DESC", "Y");
        }

        /// <summary>
        /// Stores the rows in one transaction: a barcode already in the master is updated, any other
        /// is added.
        /// </summary>
        public void BarcodeMasterSave(List<BarcodeModel> barcodes)
        {
            using (SqliteConnection connection = Open())
            using (SqliteTransaction transaction = connection.BeginTransaction())
            {
                foreach (BarcodeModel barcode in barcodes)
                {
                    object[] values = { barcode.Barcode, barcode.BarcodeName, barcode.Category, barcode.Location, barcode.Comment,
                        barcode.AlterBarcode, barcode.AlterQty, barcode.AddInfo, barcode.IsUse, barcode.Team };
                    if (Command(connection, @"UPDATE BarcodeMaster SET BarcodeName = @p1, Category = @p2, Location = @p3, Comment = @p4,
                                                AlterBarcode = @p5, AlterQty = @p6, AddInfo = @p7, IsUse = @p8, Team = @p9 WHERE Barcode = @p0",
                            values).ExecuteNonQuery() == 0)
                    {
                        Command(connection, @"INSERT INTO BarcodeMaster (Barcode, BarcodeName, Category, Location, Comment, AlterBarcode,
                                                AlterQty, AddInfo, IsUse, Team) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)",
                            values).ExecuteNonQuery();
                    }
                }
                transaction.Commit();
            }
        }

        /// <summary>
        /// Each non-empty text field of param narrows the rows to those whose column contains it,
        /// IsUse to those equal to it; a non-empty team keeps that team's rows only.
        /// </summary>
        public DataTable BarcodeMasterSelect(BarcodeMasterGetReq param, string team)
        {
            string sql = "SELECT ID, Barcode, BarcodeName, Category, Location, Comment, AlterBarcode, AlterQty, AddInfo, IsUse, Team FROM BarcodeMaster WHERE 1 = 1";
            List<object> values = new List<object>();
            void Narrow(string condition, string value)
            {
                if (!string.IsNullOrEmpty(value))
                {
                    sql += string.Format(condition, "@p" + values.Count);
                    values.Add(value);
                }
            }
            Narrow(" AND instr(Barcode, {0}) > 0", param.Barcode);
            Narrow(" AND instr(BarcodeName, {0}) > 0", param.BarcodeName);
            Narrow(" AND instr(Category, {0}) > 0", param.Category);
            Narrow(" AND instr(Location, {0}) > 0", param.Location);
            Narrow(" AND IsUse = {0}", param.IsUse);
            Narrow(" AND Team = {0}", team);

            return Select(sql + " ORDER BY ID", values.ToArray());
        }

        private SqliteConnection Open()
        {
            SqliteConnection connection = new SqliteConnection(_connectionString);
            connection.Open();
            return connection;
        }

        private static SqliteCommand Command(SqliteConnection connection, string sql, params object[] values)
        {
            SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            }
            return command;
        }

        /// <summary>
        /// Runs the statements and returns the first column of the first row, or null.
        /// </summary>
        private object Execute(string sql, params object[] values)
        {
            using (SqliteConnection connection = Open())
            {
                return Command(connection, sql, values).ExecuteScalar();
            }
        }

        private DataTable Select(string sql, params object[] values)
        {
            using (SqliteConnection connection = Open())
            using (SqliteDataReader reader = Command(connection, sql, values).ExecuteReader())
            {
                DataTable table = new DataTable();
                table.Load(reader);
                return table;
            }
        }
    }
}
