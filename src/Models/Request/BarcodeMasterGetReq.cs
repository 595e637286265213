/*
 * Master barcode search criteria held as five strings: barcode, name, location, category and the
 * IsUse flag.
 */
using BarcodeServer.Models;

namespace BarcodeServer.Models.Request
{
    public class BarcodeMasterGetReq
    {
        public string Barcode { get; set; }
        public string BarcodeName { get; set; }
        public string Location { get; set; }
        public string Category { get; set; }
        public string IsUse { get; set; }
    }
}
