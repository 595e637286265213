/*
 * The program's main window: an MDI parent whose toolbar buttons mirror the flags of the active
 * FormBase child. On Load it starts the socket listener on a background thread, so scanners can
 * connect on the registry's Port while the window is open; closing the window closes the listener.
 * It opens the invoice list as its child, and from the toolbar the paste import into the barcode
 * master, the team setting and the QR code of the server's address.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using BarcodeServer.Helper;
using BarcodeServer.Models;
using BarcodeServer.Services;

namespace BarcodeServer
{
    public class FormMain : Form
    {
        private IContainer components = null;
        private ToolStrip toolStrip;
        /// <summary>
        /// Public so that FormBase can mirror its child's flags onto them; all start disabled, as
        /// FormBase's flags start false.
        /// </summary>
        public ToolStripButton searchToolStripButton;
        public ToolStripButton saveToolStripButton;
        public ToolStripButton newToolStripButton;
        public ToolStripButton editToolStripButton;
        public ToolStripButton deleteToolStripButton;
        public ToolStripButton downloadToolStripButton;
        private ToolStripSeparator toolStripSeparator;
        /// <summary>
        /// Import, Team Setting and QR Code are private and enabled in InitializeComponent, so
        /// FormBase does not switch them and they work whichever child is active.
        /// </summary>
        private ToolStripButton importToolStripButton;
        private ToolStripButton teamToolStripButton;
        private ToolStripButton qrCodeToolStripButton;

        public FormMain()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The listener runs on a background thread, so it does not keep the process alive once the
        /// window has closed.
        /// </summary>
        private void FormMain_Load(object sender, EventArgs e)
        {
            // StartListening blocks while it accepts connections.
            new Thread(AsyncSocketListener.StartListening) { IsBackground = true }.Start();

            // MdiParent is set before Show, so the child already has this window as its parent
            // when its Load runs and sets the flags that enable Search, New and Edit.
            new FormInvoice() { MdiParent = this }.Show();
        }

        /// <summary>
        /// When the active child is not a FormInvoice, or there is none, the cast gives null and
        /// the click does nothing; New and Edit below work the same way.
        /// </summary>
        private void searchToolStripButton_Click(object sender, EventArgs e) => (this.ActiveMdiChild as FormInvoice)?.LoadInvoices();

        private void newToolStripButton_Click(object sender, EventArgs e) => (this.ActiveMdiChild as FormInvoice)?.NewInvoice();

        private void editToolStripButton_Click(object sender, EventArgs e) => (this.ActiveMdiChild as FormInvoice)?.EditInvoice();

        private void importToolStripButton_Click(object sender, EventArgs e)
        {
            FormImportPaste formImportPaste = new FormImportPaste();
            // The handler receives the dialog's TextBox and parses and saves its lines in
            // FormImportPaste_ReturnExcel below.
            formImportPaste.ReturnExcel += FormImportPaste_ReturnExcel;
            formImportPaste.ShowDialog(this);
        }

        /// <summary>
        /// Each non-empty line is one master row, its cells split on tabs in the order Barcode,
        /// BarcodeName, Category, Location, Comment, AlterBarcode, AlterQty, AddInfo; missing cells
        /// are empty, and a line with no barcode is skipped.
        /// </summary>
        private void FormImportPaste_ReturnExcel(TextBox textBox)
        {
            // Registry.GetValue gives the default "" when the key exists without a Team value, and
            // null when the key is missing; a null team is stored as DBNull, and every imported
            // row carries this team.
            string team = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "Team", "");
            List<BarcodeModel> barcodes = new List<BarcodeModel>();
            foreach (string line in textBox.Lines)
            {
                string[] cells = line.Split('\t');
                // Cells past the end of a short line read as empty: for "A1\tWidget", Cell(0) is
                // "A1", Cell(1) is "Widget" and Cell(6) is "".
                string Cell(int index) => index < cells.Length ? cells[index].Trim() : "";
                if (Cell(0) == "")
                {
                    continue;
                }
                // An empty or non-integer cell, such as "2.5", fails TryParse and leaves alterQty
                // at 0.
                int.TryParse(Cell(6), out int alterQty);
                barcodes.Add(new BarcodeModel()
                {
                    Barcode = Cell(0),
                    BarcodeName = Cell(1),
                    Category = Cell(2),
                    Location = Cell(3),
                    Comment = Cell(4),
                    AlterBarcode = Cell(5),
                    AlterQty = alterQty,
                    AddInfo = Cell(7),
                    IsUse = "Y",
                    Team = team
                });
            }
            // In the save's single transaction, a barcode that appears twice in the paste is
            // inserted by its first line and then updated by the second, so the later line wins.
            LocalDB.Instance.BarcodeMasterSave(barcodes);

            // The count covers every parsed line, so updated rows and duplicated barcodes are
            // counted too.
            MessageBox.Show(barcodes.Count + " rows saved.", "Import");
        }

        private void teamToolStripButton_Click(object sender, EventArgs e)
        {
            new FormTeamSettings().ShowDialog(this);
        }

        /// <summary>
        /// Shows the address that scanners reach: the first IPv4 address of an operational network
        /// interface that is not loopback, else 127.0.0.1.
        /// </summary>
        private void qrCodeToolStripButton_Click(object sender, EventArgs e)
        {
            // Interfaces are checked in the order GetAllNetworkInterfaces returns them, and IPv6
            // addresses are skipped; with several adapters up, the address shown is that of the
            // first one in this order.
            string address = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up && n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork)?.Address.ToString() ?? "127.0.0.1";

            // The using block disposes the QR dialog once ShowDialog returns.
            using (GenerateBarcode generateBarcode = new GenerateBarcode(address))
            {
                generateBarcode.ShowDialog(this);
            }
        }

        private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            AsyncSocketListener.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.toolStrip = new ToolStrip();
            this.searchToolStripButton = new ToolStripButton();
            this.saveToolStripButton = new ToolStripButton();
            this.newToolStripButton = new ToolStripButton();
            this.editToolStripButton = new ToolStripButton();
            this.deleteToolStripButton = new ToolStripButton();
            this.downloadToolStripButton = new ToolStripButton();
            this.toolStripSeparator = new ToolStripSeparator();
            this.importToolStripButton = new ToolStripButton();
            this.teamToolStripButton = new ToolStripButton();
            this.qrCodeToolStripButton = new ToolStripButton();
            this.toolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.Items.AddRange(new ToolStripItem[] {
                this.searchToolStripButton,
                this.saveToolStripButton,
                this.newToolStripButton,
                this.editToolStripButton,
                this.deleteToolStripButton,
                this.downloadToolStripButton,
                this.toolStripSeparator,
                this.importToolStripButton,
                this.teamToolStripButton,
                this.qrCodeToolStripButton});
            this.toolStrip.Location = new Point(0, 0);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new Size(1024, 25);
            this.toolStrip.TabIndex = 0;
            // 
            // searchToolStripButton
            // 
            this.searchToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.searchToolStripButton.Enabled = false;
            this.searchToolStripButton.Name = "searchToolStripButton";
            this.searchToolStripButton.Text = "Search";
            this.searchToolStripButton.Click += new EventHandler(this.searchToolStripButton_Click);
            // 
            // saveToolStripButton
            // 
            this.saveToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.saveToolStripButton.Enabled = false;
            this.saveToolStripButton.Name = "saveToolStripButton";
            this.saveToolStripButton.Text = "Save";
            // 
            // newToolStripButton
            // 
            this.newToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.newToolStripButton.Enabled = false;
            this.newToolStripButton.Name = "newToolStripButton";
            this.newToolStripButton.Text = "New";
            this.newToolStripButton.Click += new EventHandler(this.newToolStripButton_Click);
            // 
            // editToolStripButton
            // 
            this.editToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.editToolStripButton.Enabled = false;
            this.editToolStripButton.Name = "editToolStripButton";
            this.editToolStripButton.Text = "Edit";
            this.editToolStripButton.Click += new EventHandler(this.editToolStripButton_Click);
            // 
            // deleteToolStripButton
            // 
            this.deleteToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.deleteToolStripButton.Enabled = false;
            this.deleteToolStripButton.Name = "deleteToolStripButton";
            this.deleteToolStripButton.Text = "Delete";
            // 
            // downloadToolStripButton
            // 
            this.downloadToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.downloadToolStripButton.Enabled = false;
            this.downloadToolStripButton.Name = "downloadToolStripButton";
            this.downloadToolStripButton.Text = "Download";
            // 
            // toolStripSeparator
            // 
            this.toolStripSeparator.Name = "toolStripSeparator";
            // 
            // importToolStripButton
            // 
            this.importToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.importToolStripButton.Name = "importToolStripButton";
            this.importToolStripButton.Text = "Import";
            this.importToolStripButton.Click += new EventHandler(this.importToolStripButton_Click);
            // 
            // teamToolStripButton
            // 
            this.teamToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.teamToolStripButton.Name = "teamToolStripButton";
            this.teamToolStripButton.Text = "Team Setting";
            this.teamToolStripButton.Click += new EventHandler(this.teamToolStripButton_Click);
            // 
            // qrCodeToolStripButton
            // 
            this.qrCodeToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.qrCodeToolStripButton.Name = "qrCodeToolStripButton";
            this.qrCodeToolStripButton.Text = "QR Code";
            this.qrCodeToolStripButton.Click += new EventHandler(this.qrCodeToolStripButton_Click);
            // 
            // FormMain
            // 
            this.AutoScaleDimensions = new SizeF(7F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1024, 640);
            this.Controls.Add(this.toolStrip);
            this.IsMdiContainer = true;
            this.Name = "FormMain";
            this.Text = "BarcodeServer";
            this.FormClosing += new FormClosingEventHandler(this.FormMain_FormClosing);
            this.Load += new EventHandler(this.FormMain_Load);
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
