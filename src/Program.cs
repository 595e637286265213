/*
 * The start: opens the main window, which starts the socket listener.
 */
using System;
using System.Windows.Forms;

namespace BarcodeServer
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormMain());
        }
    }
}
