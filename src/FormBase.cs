/*
 * Keeps six toolbar flags (search, save, new, edit, delete, download) for an MDI child form and
 * mirrors them onto the matching buttons of the FormMain parent's toolbar. The parent is captured
 * in the Load handler, so the form must be shown as an MDI child of FormMain before any flag
 * changes value or TopButtonStateChange runs, because until then the parent reference is null.
 * Each setter writes to the toolbar only when its flag actually changes. TopButtonStateChange
 * pushes all six flags at once, overwriting whatever the toolbar currently shows. ControlsEnable
 * drives every flag through those setters.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BarcodeServer
{
    public class FormBase : Form
    {
        /// <summary>
        /// Set only in FormBase_Load: the cast throws if the MDI parent is not a FormMain, and the
        /// field stays null if the form has no MDI parent.
        /// </summary>
        private FormMain _parent = null;

        /// <summary>
        /// All flags start false, but nothing writes them to the toolbar at construction, so the
        /// buttons keep their previous state until a setter changes a flag or TopButtonStateChange
        /// runs.
        /// </summary>
        private bool _isEnabledSearch = false;
        private bool _isEnabledSave = false;
        private bool _isEnabledNew = false;
        private bool _isEnabledEdit = false;
        private bool _isEnabledDelete = false;
        private bool _isEnabledDownload = false;

        private IContainer components = null;

        public FormBase() => InitializeComponent();
        private void FormBase_Load(object sender, EventArgs e)
        {
            _parent = (FormMain)this.MdiParent;
        }
        /// <summary>
        /// Writes every flag whether or not it changed, which the setters never do; use it when the
        /// toolbar no longer matches these flags.
        /// </summary>
        public void TopButtonStateChange()
        {
            _parent.searchToolStripButton.Enabled = this.IsEnabledSearch;
            _parent.saveToolStripButton.Enabled = this.IsEnabledSave;
            _parent.newToolStripButton.Enabled = this.IsEnabledNew;
            _parent.editToolStripButton.Enabled = this.IsEnabledEdit;
            _parent.deleteToolStripButton.Enabled = this.IsEnabledDelete;
            _parent.downloadToolStripButton.Enabled = this.IsEnabledDownload;
        }
        /// <summary>
        /// Goes through the property setters, so only flags that differ from isEnable reach the
        /// toolbar; with only Save enabled, ControlsEnable(false) updates just the save button.
        /// </summary>
        public void ControlsEnable(bool isEnable)
        {
            this.IsEnabledSearch = isEnable;
            this.IsEnabledSave = isEnable;
            this.IsEnabledNew = isEnable;
            this.IsEnabledEdit = isEnable;
            this.IsEnabledDelete = isEnable;
            this.IsEnabledDownload = isEnable;
        }
        public bool IsEnabledSearch
        {
            get { return _isEnabledSearch; }
            set
            {
                // Setting the same value twice never touches the toolbar, so re-setting a flag
                // does not correct a button changed elsewhere. The other five setters follow the
                // same rule.
                if (_isEnabledSearch != value)
                {
                    _isEnabledSearch = value;
                    _parent.searchToolStripButton.Enabled = value;
                }
            }
        }
        public bool IsEnabledSave
        {
            get { return _isEnabledSave; }
            set
            {
                if (_isEnabledSave != value)
                {
                    _isEnabledSave = value;
                    _parent.saveToolStripButton.Enabled = value;
                }
            }
        }
        public bool IsEnabledNew
        {
            get { return _isEnabledNew; }
            set
            {
                if (_isEnabledNew != value)
                {
                    _isEnabledNew = value;
                    _parent.newToolStripButton.Enabled = value;
                }
            }
        }
        public bool IsEnabledEdit
        {
            get { return _isEnabledEdit; }
            set
            {
                if (_isEnabledEdit != value)
                {
                    _isEnabledEdit = value;
                    _parent.editToolStripButton.Enabled = value;
                }
            }
        }
        public bool IsEnabledDelete
        {
            get { return _isEnabledDelete; }
            set
            {
                if (_isEnabledDelete != value)
                {
                    _isEnabledDelete = value;
                    _parent.deleteToolStripButton.Enabled = value;
                }
            }
        }
        public bool IsEnabledDownload
        {
            get { return _isEnabledDownload; }
            set
            {
                if (_isEnabledDownload != value)
                {
                    _isEnabledDownload = value;
                    _parent.downloadToolStripButton.Enabled = value;
                }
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
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(7F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(800, 450);
            this.Name = "FormBase";
            this.Text = "FormBase";
            this.Load += new EventHandler(this.FormBase_Load);
            this.ResumeLayout(false);
        }
    }
}
