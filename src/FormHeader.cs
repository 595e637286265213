/*
 * Dialog that creates a new batch header or edits an existing one, stores it in the local database
 * and, when the registry marks the user as part of a team, sends it to the cloud header service.
 * The constructor chosen sets the mode: the one-argument form starts a new header on today's date,
 * and the longer one loads an existing header with the date locked. On Save, a positive invoice id
 * updates the local row first and then syncs. Any other id syncs first, so the returned server id
 * can be stored with the new local row. The caller receives the saved model through NewClosedEvent
 * or EditClosedEvent just before the form closes.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BarcodeServer.Helper;
using BarcodeServer.Models;
using BarcodeServer.Models.Request;
using BarcodeServer.Services;
using System.Threading;

namespace BarcodeServer
{
    public class FormHeader : Form
    {
        private CancellationTokenSource _source = new CancellationTokenSource();

        /// <summary>
        /// These are plain delegate fields, so assigning one replaces any earlier handler; exactly
        /// one of the two fires per successful save, chosen by _invoice_id.
        /// </summary>
        public Action<InvoiceModel> NewClosedEvent;
        public Action<InvoiceModel> EditClosedEvent;

        /// <summary>
        /// Values above zero select the update path in buttonSave_Click; -1 or zero select insert.
        /// </summary>
        int _invoice_id = -1;
        int _server_header_id = -1;
        private string _invoiceDate;
        private string _invoiceTitle;
        private string _invoiceInspect;

        private IContainer components = null;
        private Label label3;
        private CheckBox chkInspect;
        private Label label2;
        private DateTimePicker dtpScan;
        private Label label4;
        private Label label1;
        private TextBox textBoxTitle;
        private Button buttonCancel;
        private Button buttonSave;
        private Label label5;

        public FormHeader(int invoice_id)
        {
            InitializeComponent();

            _invoice_id = invoice_id;
            // For a new header the date defaults to today and stays editable; the title and
            // inspection box start empty.
            dtpScan.Value = DateTime.Today;
        }
        public FormHeader(int invoice_id, string invoiceDate, string invoiceTitle,int serverHeaderID, string invoiceInspect = "N")
        {
            InitializeComponent();

            _invoice_id = invoice_id;

            _invoiceDate = invoiceDate;
            _invoiceTitle = invoiceTitle;
            _invoiceInspect = invoiceInspect;
            _server_header_id = serverHeaderID;

            // The date is locked while editing, so an edit keeps the header's original date;
            // Convert.ToDateTime throws FormatException if invoiceDate cannot be parsed.
            dtpScan.Enabled = false;

            dtpScan.Value = Convert.ToDateTime(_invoiceDate);
            textBoxTitle.Text = invoiceTitle;

            // Only an exact "Y" checks the box; "N", null or any other text leaves it unchecked.
            if(invoiceInspect == "Y")
            {
                chkInspect.Checked = true;
            }
            else
            {
                chkInspect.Checked = false;
            }   
        }
        private async void buttonSave_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(textBoxTitle.Text))
            {
                MessageBox.Show("제목을 입력해 주세요.", "Login failed");
                textBoxTitle.Focus();
                return;
            }
            try
            {
                InvoiceModel invoiceModel = new InvoiceModel();
                invoiceModel.InvoiceTitle = textBoxTitle.Text.Trim();
                // The picker value is formatted as zero-padded year-month-day with the time
                // dropped, the same format the cloud model uses below.
                invoiceModel.InvoiceDate = dtpScan.Value.ToString("yyyy-MM-dd");
                invoiceModel.MobileUdid = "Z";
                invoiceModel.IsInspection = (chkInspect.Checked ? "Y" : "N");

                invoiceModel.MobileHeaderId = -1;
                invoiceModel.CreateDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                // Registry.GetValue returns null when the BarcodeServer key does not exist and ""
                // when only the value is missing, so Team may be null or empty.
                invoiceModel.Team = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "Team", "");
                invoiceModel.IsUse = "Y";

                // Sync happens only when IsTeam is exactly "Y"; a missing key or any other value
                // keeps the header local only.
                string team = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "IsTeam", "");

                // A form built with the first constructor and given a positive id also takes this
                // path.
                if (_invoice_id > 0)
                {
                    invoiceModel.InvoiceId = _invoice_id;
                    // The local row is updated before the cloud call, so if the cloud call throws,
                    // the local change stays in place.
                    LocalDB.Instance.InvoiceUpdate(invoiceModel);

                    if(team == "Y")
                    {
                        var barcodeHeader = new BarcodeHeaderModel()
                        {
                            ID = _invoice_id,
                            Title = textBoxTitle.Text.Trim(),
                            HeaderDate = dtpScan.Value.ToString("yyyy-MM-dd"),
                            ItemCount = 0,
                            CreateDate = DateTime.Now,
                            IsInspection = (chkInspect.Checked ? "Y" : "N"),
                            Team = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "Team", ""),
                            User = "",
                            ServerHeaderID = _server_header_id,
                            IsUse = "Y"
                        };

                        var barcodeHeaderSetReq = new BarcodeHeaderSetReq
                        {
                            BarcodeHeader = barcodeHeader
                        };

                        // The response is not inspected on this path; the edit is reported to the
                        // caller whatever the server returned.
                        await AzureFunctionService.Instance.SetBarcodeHeader(barcodeHeaderSetReq, _source.Token);
                    }

                    EditClosedEvent?.Invoke(invoiceModel);
                }
                else
                {
                    // The cloud insert runs before the local insert, so that the Id from a
                    // successful response can be saved in the local row's ServerHeaderID.
                    if(team == "Y")
                    {
                        var barcodeHeader = new BarcodeHeaderModel()
                        {
                            Title = textBoxTitle.Text.Trim(),
                            HeaderDate = dtpScan.Value.ToString("yyyy-MM-dd"),
                            CreateDate = DateTime.Now,
                            IsInspection = (chkInspect.Checked ? "Y" : "N"),
                            Team = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "Team", ""),
                            User = "",
                            ServerHeaderID = -1,
                            IsUse = "Y"
                        };

                        var barcodeHeaderSetReq = new BarcodeHeaderSetReq
                        {
                            BarcodeHeader = barcodeHeader
                        };

                        var result = await AzureFunctionService.Instance.SetBarcodeHeader(barcodeHeaderSetReq, _source.Token);
                        // Only code "00" is accepted; any other code leaves ServerHeaderID at the
                        // model's initial value, and the header is still inserted locally.
                        if(result.Code == "00")
                        {
                            invoiceModel.ServerHeaderID = result.Id;
                        }
                    }

                    // InvoiceInsert returns the new local id, which is copied onto the model so
                    // the NewClosedEvent handler can address the row.
                    var mobileHeaderId = LocalDB.Instance.InvoiceInsert(invoiceModel);
                    invoiceModel.InvoiceId = mobileHeaderId;

                    Console.WriteLine("InvoiceId Result " + mobileHeaderId.ToString());

                    NewClosedEvent?.Invoke(invoiceModel);
                }

                // Reached only when no exception was thrown, so the dialog closes with OK after
                // the caller's callback has run.
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            catch (Exception ex)
            {
                // The message is shown and the dialog stays open, so the user can retry.
                MessageBox.Show(ex.Message, "Login failed");
            }
        }
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Cancel carries DialogResult Cancel, so when the form is shown with ShowDialog a click
        /// also ends the dialog; Save ends it with OK only once the save has finished.
        /// </summary>
        private void InitializeComponent()
        {
            this.label3 = new Label();
            this.chkInspect = new CheckBox();
            this.label2 = new Label();
            this.dtpScan = new DateTimePicker();
            this.label4 = new Label();
            this.label1 = new Label();
            this.textBoxTitle = new TextBox();
            this.buttonCancel = new Button();
            this.buttonSave = new Button();
            this.label5 = new Label();
            this.SuspendLayout();
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(95, 108);
            this.label3.Name = "label3";
            this.label3.Size = new Size(277, 12);
            this.label3.TabIndex = 39;
            this.label3.Text = "검수를 체크 하면 목록에 있는 바코드만 스캔 가능.";
            // 
            // chkInspect
            // 
            this.chkInspect.AutoSize = true;
            this.chkInspect.Location = new Point(95, 80);
            this.chkInspect.Name = "chkInspect";
            this.chkInspect.Size = new Size(99, 16);
            this.chkInspect.TabIndex = 38;
            this.chkInspect.Text = "Inspect(검수)";
            this.chkInspect.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(25, 80);
            this.label2.Margin = new Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new Size(60, 12);
            this.label2.TabIndex = 37;
            this.label2.Text = "Is Inspect";
            // 
            // dtpScan
            // 
            this.dtpScan.Font = new Font("Gulim", 11.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(129)));
            this.dtpScan.Format = DateTimePickerFormat.Short;
            this.dtpScan.Location = new Point(98, 20);
            this.dtpScan.Name = "dtpScan";
            this.dtpScan.Size = new Size(262, 25);
            this.dtpScan.TabIndex = 36;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(26, 28);
            this.label4.Margin = new Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new Size(30, 12);
            this.label4.TabIndex = 35;
            this.label4.Text = "Date";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(25, 53);
            this.label1.Margin = new Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(29, 12);
            this.label1.TabIndex = 34;
            this.label1.Text = "Title";
            // 
            // textBoxTitle
            // 
            this.textBoxTitle.Location = new Point(95, 52);
            this.textBoxTitle.Margin = new Padding(4, 3, 4, 3);
            this.textBoxTitle.Name = "textBoxTitle";
            this.textBoxTitle.Size = new Size(265, 21);
            this.textBoxTitle.TabIndex = 31;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(222, 168);
            this.buttonCancel.Margin = new Padding(4, 3, 4, 3);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(88, 29);
            this.buttonCancel.TabIndex = 33;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // buttonSave
            // 
            this.buttonSave.Location = new Point(116, 168);
            this.buttonSave.Margin = new Padding(4, 3, 4, 3);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new Size(88, 29);
            this.buttonSave.TabIndex = 32;
            this.buttonSave.Text = "Save";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new EventHandler(this.buttonSave_Click);
            // 
            // label5
            // 
            this.label5.Location = new Point(97, 130);
            this.label5.Name = "label5";
            this.label5.Size = new Size(275, 30);
            this.label5.TabIndex = 40;
            this.label5.Text = "When you check the inspection, you can only scan the barcodes listed.";
            // 
            // FormHeader
            // 
            this.AutoScaleDimensions = new SizeF(7F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(396, 204);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.chkInspect);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.dtpScan);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxTitle);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonSave);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "FormHeader";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "FormHeader";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
