using BarcodeServer.Helper;
using BarcodeServer.Services;
using Microsoft.Data.Sqlite;
using Microsoft.Win32;
using System;
using System.Collections.Concurrent;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.ExceptionServices;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace BarcodeServer.Tests
{
    /// <summary>What the tests share: the program's database file, and the socket listener on a free port.</summary>
    public static class TestEnvironment
    {
        /// <summary>Not a constant, so that a test's first use of it saves the user's values before any is set.</summary>
        public static readonly string Key = "HKEY_CURRENT_USER\\Software\\BarcodeServer";

        /// <summary>
        /// The listener reads Port when its class is first used, so the free port is set here,
        /// before FormMain or a test starts it.
        /// </summary>
        public static readonly int Port = SetPort(FreePort());

        private static int SetPort(int port)
        {
            RestoreAtExit("Port", "Team", "AccessKey", "AdminPassword", "IsTeam");
            Registry.SetValue(Key, "Port", port.ToString());
            return port;
        }

        /// <summary>When the test run ends, puts back the values that the tests and the forms they drive set, and removes those that were not there.</summary>
        private static void RestoreAtExit(params string[] names)
        {
            var saved = names.ToDictionary(name => name, name => Registry.GetValue(Key, name, null));
            AppDomain.CurrentDomain.ProcessExit += (sender, e) =>
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\BarcodeServer"))
                {
                    foreach (var value in saved)
                    {
                        if (value.Value == null) key.DeleteValue(value.Key, false);
                        else key.SetValue(value.Key, value.Value);
                    }
                }
            };
        }

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>Starts the listener as FormMain does (a second start returns at once), and waits until it accepts.</summary>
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

        private static readonly BlockingCollection<Action> UiWork = StartUiThread();

        /// <summary>
        /// All forms live on one thread, as in the program: Mono's WindowsFormsSynchronizationContext
        /// posts the forms' async continuations to the thread that first made one.
        /// </summary>
        private static BlockingCollection<Action> StartUiThread()
        {
            var work = new BlockingCollection<Action>();
            var thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                foreach (Action action in work.GetConsumingEnumerable()) action();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return work;
        }

        public static void OnUiThread(Action test)
        {
            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim())
            {
                UiWork.Add(() =>
                {
                    try { test(); }
                    catch (Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            error?.Throw();
        }

        public static FormMain ShowMain()
        {
            Port.ToString(); // FormMain starts the listener on this port
            FormMain main = new FormMain();
            main.Show();
            Application.DoEvents();
            return main;
        }

        /// <summary>Runs act on the UI thread once a visible form that matches is open, e.g. inside a dialog's loop.</summary>
        public static void WhenShown(Func<Form, bool> match, Action<Form> act)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f));
                if (form != null)
                {
                    timer.Dispose();
                    act(form);
                }
            };
            timer.Start();
        }

        public static void WhenShown<T>(Action<T> act) where T : Form => WhenShown(f => f is T, f => act((T)f));

        /// <summary>Closes the next message box, after noting that it was shown.</summary>
        public static void WhenMessageShown(Action shown) => WhenShown(f => f.GetType().Name == "MessageBoxForm", f => { f.Close(); shown(); });

        public static T Find<T>(Control form, string name) where T : Control => (T)form.Controls.Find(name, true).Single();

        public static DataRow[] Listed(FormMain main, string title) =>
            ((DataTable)Find<DataGridView>(main.MdiChildren.Single(), "dataGridView").DataSource).Rows.Cast<DataRow>().Where(r => (string)r["InvoiceTitle"] == title).ToArray();

        /// <summary>Saves the next header dialog with this title, after handing the dialog to shown.</summary>
        public static void SaveHeader(string title, Action<FormHeader> shown = null)
        {
            WhenShown<FormHeader>(header =>
            {
                shown?.Invoke(header);
                Find<TextBox>(header, "textBoxTitle").Text = title;
                Find<Button>(header, "buttonSave").PerformClick();
            });
        }

        /// <summary>Selects the listed header with this title, then edits its title from the toolbar.</summary>
        public static void EditHeader(FormMain main, string title, string newTitle)
        {
            DataGridView grid = Find<DataGridView>(main.MdiChildren.Single(), "dataGridView");
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells["InvoiceTitle"].Value == title).Cells[0];
            SaveHeader(newTitle);
            main.editToolStripButton.PerformClick();
        }

        /// <summary>Runs the message loop until done holds, as the program's own loop would, for at most ten seconds.</summary>
        public static void PumpUntil(Func<bool> done)
        {
            for (int i = 0; i < 200 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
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
