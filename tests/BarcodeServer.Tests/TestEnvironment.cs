using BarcodeServer.Helper;
using BarcodeServer.Services;
using Microsoft.Data.Sqlite;
using Microsoft.Win32;
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace BarcodeServer.Tests
{
    /// <summary>What the tests share: the program's database file, and the socket listener on a free port.</summary>
    public static class TestEnvironment
    {
        public const string Key = "HKEY_CURRENT_USER\\Software\\BarcodeServer";

        /// <summary>
        /// The listener reads Port when its class is first used, so the free port is set here,
        /// before FormMain or a test starts it.
        /// </summary>
        public static readonly int Port = SetFreePort();

        private static int SetFreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Registry.SetValue(Key, "Port", port.ToString());
            return port;
        }

        /// <summary>Starts the listener as FormMain does, once, and waits until it accepts.</summary>
        public static void StartListener()
        {
            new Thread(AsyncSocketListener.StartListening) { IsBackground = true }.Start();
            for (int i = 0; i < 50; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", Port)) return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>Plain SQL on the program's database file, for what LocalDB itself does not read back.</summary>
        public static DataTable Query(string sql, params object[] values)
        {
            LocalDB.Instance.ToString(); // the tables are made when LocalDB is first used
            using (var connection = new SqliteConnection("Data Source=" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BarcodeServer.db")))
            {
                connection.Open();
                var command = connection.CreateCommand();
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }
                var table = new DataTable();
                table.Load(command.ExecuteReader());
                return table;
            }
        }
    }
}
