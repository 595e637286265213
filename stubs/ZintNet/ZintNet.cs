/*
 * Stand-in for the ZintNet barcode library, which no package registry serves: only the members
 * that GenerateBarcode uses. The QR encoding itself is handed to the QRCoder package; this file
 * sizes the symbol and paints its dark modules.
 */
using System;
using System.Drawing;
using QRCoder;

namespace ZintNet
{
    public enum Symbology { QrCode, Micro, MiQR }

    /// <summary>Percent30 has QRCoder's value for level H.</summary>
    public enum QRCodeEccLevel { Percent30 = 3 }

    public enum EncodingMode { }

    public enum CompositeMode { }

    public enum TextAlignment { Center }

    public enum TextPosition { BarcodeBottom }

    public class ZintNetDLLException : Exception
    {
        public ZintNetDLLException(string message, Exception innerException = null) : base(message, innerException) { }
    }

    public class ZintNetLib
    {
        /// <summary>QRCoder draws a quiet zone of this many modules around the symbol.</summary>
        private const int QuietZone = 4;

        private QRCodeData _symbol;

        public float ElementXDimension { get; set; }
        public float Multiplier { get; set; } = 1.0f;
        public float TextMargin { get; set; }
        public Color BarcodeColor { get; set; } = Color.Black;
        public Color BarcodeTextColor { get; set; }
        public Font Font { get; set; }
        public int Rotation { get; set; }
        public float BarcodeHeight { get; set; }
        public bool TextVisible { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public TextPosition TextPosition { get; set; }
        public EncodingMode EncodingMode { get; set; }
        /// <summary>0 picks the smallest version that holds the text.</summary>
        public int QRVersion { get; set; }
        public QRCodeEccLevel QRCodeEccLevel { get; set; }

        public bool IsValid { get; private set; }

        public void CreateBarcode(Symbology symbology, string text)
        {
            IsValid = false;
            if (symbology != Symbology.QrCode)
            {
                throw new ZintNetDLLException("Symbology " + symbology + " is not supported.");
            }
            try
            {
                using (QRCodeGenerator generator = new QRCodeGenerator())
                {
                    _symbol = generator.CreateQrCode(text, (QRCodeGenerator.ECCLevel)(int)QRCodeEccLevel,
                        requestedVersion: QRVersion == 0 ? -1 : QRVersion);
                }
            }
            catch (Exception ex)
            {
                throw new ZintNetDLLException("The text cannot be encoded: ", ex);
            }
            IsValid = true;
        }

        public Size SymbolSize(Graphics graphics)
        {
            int size = (int)Math.Round(ModuleCount() * ModuleSize(graphics));
            return new Size(size, size);
        }

        public void DrawBarcode(Graphics graphics, Point location)
        {
            float module = ModuleSize(graphics);
            using (SolidBrush brush = new SolidBrush(BarcodeColor))
            {
                for (int row = 0; row < ModuleCount(); row++)
                {
                    for (int column = 0; column < ModuleCount(); column++)
                    {
                        if (_symbol.ModuleMatrix[row + QuietZone][column + QuietZone])
                        {
                            graphics.FillRectangle(brush, location.X + column * module, location.Y + row * module, module, module);
                        }
                    }
                }
            }
        }

        private int ModuleCount()
        {
            if (!IsValid)
            {
                throw new ZintNetDLLException("No valid symbol has been created.");
            }
            return _symbol.ModuleMatrix.Count - 2 * QuietZone;
        }

        /// <summary>One module is ElementXDimension millimetres times Multiplier, in pixels at the Graphics' DPI.</summary>
        private float ModuleSize(Graphics graphics)
        {
            return ElementXDimension * Multiplier / 25.4f * graphics.DpiX;
        }
    }
}
