#pragma warning disable CA1416
using System.Drawing;
using System.Windows.Forms;

namespace BarcodeServer
{
    partial class FormTeamSettings
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            tableLayoutPanel1 = new TableLayoutPanel();
            txtTeamName = new TextBox();
            label2 = new Label();
            label3 = new Label();
            label5 = new Label();
            btnLogin = new Button();
            txtTeamAccessKey = new TextBox();
            txtAdminPassword = new TextBox();
            btnTeamLogout = new Button();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.BackColor = SystemColors.Control;
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 60F));
            tableLayoutPanel1.Controls.Add(txtTeamName, 1, 0);
            tableLayoutPanel1.Controls.Add(label2, 0, 0);
            tableLayoutPanel1.Controls.Add(label3, 0, 1);
            tableLayoutPanel1.Controls.Add(label5, 0, 2);
            tableLayoutPanel1.Controls.Add(btnLogin, 1, 3);
            tableLayoutPanel1.Controls.Add(txtTeamAccessKey, 1, 1);
            tableLayoutPanel1.Controls.Add(txtAdminPassword, 1, 2);
            tableLayoutPanel1.Controls.Add(btnTeamLogout, 0, 3);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 4;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new Size(504, 145);
            tableLayoutPanel1.TabIndex = 0;
            // 
            // txtTeamName
            // 
            txtTeamName.Dock = DockStyle.Fill;
            txtTeamName.Location = new Point(204, 3);
            txtTeamName.Name = "txtTeamName";
            txtTeamName.Size = new Size(297, 21);
            txtTeamName.TabIndex = 7;
            // 
            // label2
            // 
            label2.Location = new Point(3, 0);
            label2.Name = "label2";
            label2.Size = new Size(195, 21);
            label2.TabIndex = 1;
            label2.Text = "Team Name";
            label2.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label3
            // 
            label3.Location = new Point(3, 30);
            label3.Name = "label3";
            label3.Size = new Size(195, 21);
            label3.TabIndex = 2;
            label3.Text = "Team Access Key";
            label3.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label5
            // 
            label5.Dock = DockStyle.Fill;
            label5.Location = new Point(3, 60);
            label5.Name = "label5";
            label5.Size = new Size(195, 30);
            label5.TabIndex = 4;
            label5.Text = "Team Manager-Password";
            label5.TextAlign = ContentAlignment.MiddleRight;
            // 
            // btnLogin
            // 
            btnLogin.AutoSize = true;
            btnLogin.Dock = DockStyle.Fill;
            btnLogin.Location = new Point(204, 93);
            btnLogin.Name = "btnLogin";
            btnLogin.Size = new Size(297, 49);
            btnLogin.TabIndex = 5;
            btnLogin.Text = "Log-In";
            btnLogin.UseVisualStyleBackColor = true;
            btnLogin.Click += btnLogin_Click;
            // 
            // txtTeamAccessKey
            // 
            txtTeamAccessKey.Dock = DockStyle.Fill;
            txtTeamAccessKey.Location = new Point(204, 33);
            txtTeamAccessKey.Name = "txtTeamAccessKey";
            txtTeamAccessKey.Size = new Size(297, 21);
            txtTeamAccessKey.TabIndex = 8;
            // 
            // txtAdminPassword
            // 
            txtAdminPassword.Dock = DockStyle.Fill;
            txtAdminPassword.Location = new Point(204, 63);
            txtAdminPassword.Name = "txtAdminPassword";
            txtAdminPassword.Size = new Size(297, 21);
            txtAdminPassword.TabIndex = 10;
            // 
            // btnTeamLogout
            // 
            btnTeamLogout.Dock = DockStyle.Fill;
            btnTeamLogout.Location = new Point(3, 93);
            btnTeamLogout.Name = "btnTeamLogout";
            btnTeamLogout.Size = new Size(195, 49);
            btnTeamLogout.TabIndex = 11;
            btnTeamLogout.Text = "Log-Out";
            btnTeamLogout.UseVisualStyleBackColor = true;
            btnTeamLogout.Click += btnTeamLogout_Click;
            // 
            // FormTeamSettings
            // 
            AutoScaleDimensions = new SizeF(7F, 12F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(504, 145);
            Controls.Add(tableLayoutPanel1);
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            Name = "FormTeamSettings";
            Text = "Team Setting";
            Activated += FormTeamSettings_Activated;
            Load += FormTeamSettings_Load;
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
        }

        #endregion

        private TableLayoutPanel tableLayoutPanel1;
        private Label label2;
        private Label label3;
        private TextBox txtTeamName;
        private TextBox txtTeamAccessKey;
        private Label label5;
        private TextBox txtAdminPassword;
        private Button btnLogin;
        private Button btnTeamLogout;
    }
}
#pragma warning restore CA1416
