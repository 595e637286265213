/*
 * Lets staff sign a team in to or out of the online service. Each time the window is activated,
 * it fills the three text boxes from the per-user registry key. Log-In sends the trimmed values to
 * the online service and, depending on the reply, either stores them with IsTeam set to Y (the
 * admin password encrypted for the current user) or clears them with IsTeam set to N. Log-Out
 * clears the same four values without contacting the service. The registry key is the only state
 * these handlers share.
 */
using BarcodeServer.Models;
using BarcodeServer.Services;
using Microsoft.Win32;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace BarcodeServer
{
    public partial class FormTeamSettings : Form
    {
        private CancellationTokenSource _source = new CancellationTokenSource();

        public FormTeamSettings()
        {
            InitializeComponent();
        }

        private void FormTeamSettings_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Runs every time the window gains focus, not just once, so any unsaved typing is replaced
        /// by the stored values. If the key does not exist yet, GetValue returns null, which the
        /// text boxes show as empty.
        /// </summary>
        private void FormTeamSettings_Activated(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Normal;

            txtTeamName.Text = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "Team", "");
            txtTeamAccessKey.Text = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "AccessKey", "");
            txtAdminPassword.Text = Unprotect((string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "AdminPassword", ""));
        }

        /// <summary>
        /// The admin password is stored encrypted for the current user; a missing, empty or
        /// unreadable value shows as empty.
        /// </summary>
        private static string Unprotect(string stored)
        {
            try
            {
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(stored), null, DataProtectionScope.CurrentUser));
            }
            catch (Exception)
            {
                return "";
            }
        }

        private async void btnLogin_Click(object sender, EventArgs e)
        {
            // Only empty boxes are rejected here; text made only of spaces passes this check and
            // reaches the service as an empty string after Trim.
            if (string.IsNullOrEmpty(txtTeamName.Text) || string.IsNullOrEmpty(txtTeamAccessKey.Text) || string.IsNullOrEmpty(txtAdminPassword.Text))
            {
                MessageBox.Show("Please Check Team Info.");
                return;
            }

            TeamInfo teamInfo = new TeamInfo()
            {
                Team = txtTeamName.Text.Trim(),
                AccessKey = txtTeamAccessKey.Text.Trim(),
                AdminPassword = txtAdminPassword.Text.Trim()
            };

            var result = await AzureFunctionService.Instance.GetTeamAdmin(teamInfo, _source.Token);

            // Only a reply with code "00" stores the credentials. Any other code, or a null reply,
            // wipes all three values and marks the user as not in a team, so a failed attempt also
            // removes a team that was stored before.
            if (result != null)
            {
                if (result.Code == "00")
                {
                    Registry.SetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "Team", txtTeamName.Text.Trim());
                    Registry.SetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "AccessKey", txtTeamAccessKey.Text.Trim());
                    Registry.SetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "AdminPassword",
                        Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(txtAdminPassword.Text.Trim()), null, DataProtectionScope.CurrentUser)));
                    Registry.SetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "IsTeam", "Y");

                    MessageBox.Show("OK");
                }
                else
                {
                    Registry.SetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "Team", "");
                    Registry.SetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "AccessKey", "");
                    Registry.SetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "AdminPassword", "");
                    Registry.SetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "IsTeam", "N");

                    MessageBox.Show("Fail");
                }
            }
            else
            {
                Registry.SetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "Team", "");
                Registry.SetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "AccessKey", "");
                Registry.SetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "AdminPassword", "");
                Registry.SetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "IsTeam", "N");

                MessageBox.Show("Fail");
            }

        }

        private void btnTeamLogout_Click(object sender, EventArgs e)
        {
            Registry.SetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "Team", "");
            Registry.SetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "AccessKey", "");
            Registry.SetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "AdminPassword", "");
            Registry.SetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "IsTeam", "N");

            MessageBox.Show("OK");
        }
    }
}
