/*
 * Lets the user paste a block of spreadsheet text into a large multiline box and hands the box to
 * whoever subscribed to ReturnExcel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BarcodeServer
{
    public class FormImportPaste : Form
    {
        public delegate void ReturnExcelEventHandler(TextBox textBox);
        public event ReturnExcelEventHandler ReturnExcel;

        private IContainer components = null;
        private TableLayoutPanel tableLayoutPanel1;
        public TextBox textBox1;
        private Button btnClear;
        private Button btnApply;

        public FormImportPaste()
        {
            InitializeComponent();
        }

        #region Event
        private void btnClear_Click(object sender, EventArgs e)
        {
            this.textBox1.Text = string.Empty;
        }

        /// <summary>
        /// Passes the TextBox itself rather than its text, so the handler reads Text directly;
        /// whitespace-only input raises nothing, and the dialog closes either way.
        /// </summary>
        private void btnApply_Click(object sender, EventArgs e)
        {
            if(!string.IsNullOrEmpty(this.textBox1.Text.Trim()))
            {
                this.ReturnExcel?.Invoke(this.textBox1);
            }
            Close();
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// MaxLength is raised to int.MaxValue below so large pastes are not cut off; the box fills
        /// the top row across all three columns, and the buttons sit in fixed 100-pixel columns of
        /// the 30-pixel bottom row.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.textBox1 = new TextBox();
            this.btnClear = new Button();
            this.btnApply = new Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100F));
            this.tableLayoutPanel1.Controls.Add(this.textBox1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnClear, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.btnApply, 2, 1);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            this.tableLayoutPanel1.Size = new Size(784, 561);
            this.tableLayoutPanel1.TabIndex = 0;
            this.tableLayoutPanel1.SetColumnSpan(this.textBox1, 3);
            // 
            // textBox1
            // 
            this.textBox1.Dock = DockStyle.Fill;
            this.textBox1.Location = new Point(3, 3);
            this.textBox1.MaxLength = int.MaxValue;
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new Size(778, 525);
            this.textBox1.TabIndex = 0;
            // 
            // btnClear
            // 
            this.btnClear.Dock = DockStyle.Fill;
            this.btnClear.Location = new Point(587, 534);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new Size(94, 24);
            this.btnClear.TabIndex = 1;
            this.btnClear.Text = "Clear";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new EventHandler(this.btnClear_Click);
            // 
            // btnApply
            // 
            this.btnApply.Dock = DockStyle.Fill;
            this.btnApply.Location = new Point(687, 534);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new Size(94, 24);
            this.btnApply.TabIndex = 2;
            this.btnApply.Text = "Apply";
            this.btnApply.UseVisualStyleBackColor = true;
            this.btnApply.Click += new EventHandler(this.btnApply_Click);
            // 
            // FormImportPaste
            // 
            this.AutoScaleDimensions = new SizeF(7F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(784, 561);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "FormImportPaste";
            this.Text = "FormImportPaste";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
