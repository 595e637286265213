/*
 * The start: points the online service at the registry's ApiUri when it is set, then opens the
 * main window, which starts the socket listener.
 */
using Microsoft.Win32;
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

            string apiUri = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "ApiUri", "");
            if (!string.IsNullOrEmpty(apiUri))
            {
                GlobalSetting.Instance.ApiUri = apiUri;
            }
            Application.Run(new FormMain());
        }
    }
}
