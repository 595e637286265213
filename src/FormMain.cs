/*
 * The program's main window: an MDI parent whose toolbar buttons mirror the flags of the active
 * FormBase child. On Load it starts the socket listener on a background thread, so scanners can
 * connect on the registry's Port while the window is open; closing the window closes the listener.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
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

        public FormMain()
        {
            InitializeComponent();
        }

        private void FormMain_Load(object sender, EventArgs e)
        {
            // StartListening blocks while it accepts connections.
            new Thread(AsyncSocketListener.StartListening) { IsBackground = true }.Start();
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
                this.downloadToolStripButton});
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
            // 
            // editToolStripButton
            // 
            this.editToolStripButton.DisplayStyle = ToolStripItemDisplayStyle.Text;
            this.editToolStripButton.Enabled = false;
            this.editToolStripButton.Name = "editToolStripButton";
            this.editToolStripButton.Text = "Edit";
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
