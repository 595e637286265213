/*
 * Shows a small fixed-size window that draws a QR code for the text passed to the constructor,
 * with the same text in a label below it. On Load the ZintNet encoder is created, configured from
 * the private fields and asked to encode the text. The panel's Paint handler then draws the
 * encoded symbol centred in the panel. Encoding runs only once, from Load, so changing barcodeData
 * after the form has loaded does not change the drawn symbol.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ZintNet;

namespace BarcodeServer
{
    public class GenerateBarcode : Form
    {
        private ZintNet.ZintNetLib myBarcode;
        private ZintNet.Symbology symbolID = ZintNet.Symbology.QrCode;

        private System.Drawing.Color barcodeColor = System.Drawing.Color.Black;
        private System.Drawing.Color backgroundColor = System.Drawing.Color.White;
        private System.Drawing.Color textColor = System.Drawing.Color.Black;

        private System.Drawing.Font barcodeTextFont = new System.Drawing.Font("Arial", 10, System.Drawing.FontStyle.Regular);

        private float barHeight = 20.0f;

        private float multiplierValue = 5.0f;

        private int rotationAngle;
        private float textMargin;
        private int qrVersion;
        /// <summary>
        /// The highest QR error correction level, which trades a larger symbol for more tolerance
        /// of damage.
        /// </summary>
        private ZintNet.QRCodeEccLevel qrErrorLevel = ZintNet.QRCodeEccLevel.Percent30;
        private ZintNet.EncodingMode encodingMode;
        private ZintNet.CompositeMode compositeMode;

        public string barcodeData = string.Empty;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel imagePanel;
        private System.Windows.Forms.Label lblIP;

        public GenerateBarcode(string barcodeData)
        {
            InitializeComponent();

            this.barcodeData = barcodeData;

            lblIP.Text = barcodeData;
        }

        private void GenerateBarcode_Load(object sender, System.EventArgs e)
        {
            myBarcode = new ZintNetLib();
            SetBarcodeProperties();

            imagePanel.Invalidate();
        }

        private void SetBarcodeProperties()
        {
            myBarcode.ElementXDimension = 0.264583f;
            myBarcode.Multiplier = multiplierValue;
            myBarcode.TextMargin = textMargin;
            myBarcode.BarcodeColor = barcodeColor;
            myBarcode.BarcodeTextColor = textColor;
            myBarcode.Font = barcodeTextFont;
            myBarcode.Rotation = rotationAngle;
            myBarcode.BarcodeHeight = barHeight;
            myBarcode.TextVisible = true;
            myBarcode.TextAlignment = ZintNet.TextAlignment.Center;
            myBarcode.TextPosition = ZintNet.TextPosition.BarcodeBottom;
            myBarcode.EncodingMode = encodingMode;

            // symbolID is initialised to QrCode and never reassigned, so these QR settings are
            // always applied; qrVersion and the other unset fields keep their default of zero.
            if ((symbolID == ZintNet.Symbology.QrCode) || (symbolID == ZintNet.Symbology.Micro) || (symbolID == ZintNet.Symbology.MiQR))
            {
                myBarcode.QRVersion = qrVersion;
                myBarcode.QRCodeEccLevel = qrErrorLevel;
            }

            BarcodeCreate();
        }

        private void BarcodeCreate()
        {
            // Skips encoding when Load has not run yet or the text is empty, so an empty string is
            // never handed to the encoder.
            if ((myBarcode != null) && (!string.IsNullOrEmpty(barcodeData)))
            {
                try
                {
                    myBarcode.CreateBarcode(symbolID, barcodeData);
                }
                catch (ZintNet.ZintNetDLLException ex)
                {
                    // The inner exception's message is appended directly after the outer one,
                    // without a separator.
                    String message = ex.Message;
                    if (ex.InnerException != null)
                    {
                        message += ex.InnerException.Message;
                    }
                    MessageBox.Show(message, "ZintNet Barcode Demo", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void imagePanel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // Paint can fire before Load or after a failed encode, so drawing is attempted only
            // when an encoder exists and reports a valid symbol.
            if ((myBarcode != null) && (myBarcode.IsValid))
            {
                try
                {
                    Size size = myBarcode.SymbolSize(g);
                    // Centres the symbol using integer division: a 100 by 100 symbol in the 294 by
                    // 137 panel is drawn at (147 - 50, 68 - 50) = (97, 18). A symbol larger than
                    // the panel gets negative coordinates and is clipped at the panel edges.
                    Point currentLoc = new Point(imagePanel.Width / 2 - size.Width / 2, imagePanel.Height / 2 - size.Height / 2);
                    myBarcode.DrawBarcode(g, currentLoc);
                }
                catch (ZintNet.ZintNetDLLException ex)
                {
                    String message = ex.Message;
                    if (ex.InnerException != null)
                    {
                        message += ex.InnerException.Message;
                    }
                    MessageBox.Show(message, "ZintNet Barcode Demo", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        private void imagePanel_Resize(object sender, System.EventArgs e)
        {
            // Forces a repaint so the symbol is re-centred for the new panel size.
            imagePanel.Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                barcodeTextFont.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.imagePanel = new System.Windows.Forms.Panel();
            this.lblIP = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // imagePanel
            // 
            this.imagePanel.Location = new System.Drawing.Point(12, 12);
            this.imagePanel.Name = "imagePanel";
            this.imagePanel.Size = new System.Drawing.Size(294, 137);
            this.imagePanel.TabIndex = 0;
            this.imagePanel.Paint += new PaintEventHandler(imagePanel_Paint);
            this.imagePanel.Resize += new EventHandler(imagePanel_Resize);
            // 
            // lblIP
            // 
            this.lblIP.Font = new System.Drawing.Font("Gulim", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(129)));
            this.lblIP.Location = new System.Drawing.Point(13, 155);
            this.lblIP.Name = "lblIP";
            this.lblIP.Size = new System.Drawing.Size(293, 23);
            this.lblIP.TabIndex = 1;
            this.lblIP.Text = "label1";
            this.lblIP.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // GenerateBarcode
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(314, 186);
            this.Controls.Add(this.lblIP);
            this.Controls.Add(this.imagePanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "GenerateBarcode";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "GenerateBarcode";
            this.Load += new System.EventHandler(this.GenerateBarcode_Load);
            this.ResumeLayout(false);

        }
    }
}
