/*
 * The list of local invoices (batch headers), made here or pushed by scanners, shown as an MDI
 * child of FormMain. FormMain's toolbar reaches it: Search reloads the list, New opens FormHeader
 * for a new header and Edit opens it for the selected row; each saved header reloads the list.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using BarcodeServer.Helper;

namespace BarcodeServer
{
    public class FormInvoice : FormBase
    {
        private IContainer components = null;
        private DataGridView dataGridView;

        public FormInvoice()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs after FormBase_Load has captured the parent, so the setters can reach its toolbar.
        /// </summary>
        private void FormInvoice_Load(object sender, EventArgs e)
        {
            this.IsEnabledSearch = true;
            this.IsEnabledNew = true;
            this.IsEnabledEdit = true;

            LoadInvoices();
        }

        public void LoadInvoices()
        {
            dataGridView.DataSource = LocalDB.Instance.InvoiceSelect();
        }

        public void NewInvoice()
        {
            using (FormHeader formHeader = new FormHeader(-1))
            {
                formHeader.NewClosedEvent = invoice => LoadInvoices();
                formHeader.ShowDialog(this);
            }
        }

        /// <summary>
        /// Does nothing when no row is selected.
        /// </summary>
        public void EditInvoice()
        {
            if (dataGridView.CurrentRow == null)
            {
                return;
            }
            DataRowView row = (DataRowView)dataGridView.CurrentRow.DataBoundItem;
            using (FormHeader formHeader = new FormHeader(Convert.ToInt32(row["InvoiceId"]), row["InvoiceDate"].ToString(), row["InvoiceTitle"].ToString(),
                Convert.ToInt32(row["ServerHeaderID"]), row["IsInspection"].ToString()))
            {
                formHeader.EditClosedEvent = invoice => LoadInvoices();
                formHeader.ShowDialog(this);
            }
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
            this.dataGridView = new DataGridView();
            ((ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView
            // 
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.Dock = DockStyle.Fill;
            this.dataGridView.Location = new Point(0, 0);
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.ReadOnly = true;
            this.dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.Size = new Size(800, 450);
            this.dataGridView.TabIndex = 0;
            // 
            // FormInvoice
            // 
            this.AutoScaleDimensions = new SizeF(7F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(800, 450);
            this.Controls.Add(this.dataGridView);
            this.Name = "FormInvoice";
            this.Text = "Invoice";
            this.WindowState = FormWindowState.Maximized;
            this.Load += new EventHandler(this.FormInvoice_Load);
            ((ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
