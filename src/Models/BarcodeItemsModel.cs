/*
 * Holds one scanned line under a header: the barcode, its name, order and instructed quantities,
 * location, and dates stored as strings. It also keeps separate local and server header IDs, a
 * server line ID and a Guid. A new instance starts with IsUse "Y" and IsChange "N".
 */
using System;

namespace BarcodeServer.Models
{
    public class BarcodeItemsModel
    {
        public int ID { get; set; }
        public int HeaderID { get; set; }
        public string Barcode { get; set; }
        public string BarcodeName { get; set; }
        public double OrderQty { get; set; }
        public string ScanDate { get; set; }
        public double InstructQty { get; set; }
        public string Location { get; set; }
        public string ExpiryDate { get; set; }
        public string Comment { get; set; }
        public string IsUse { get; set; } = "Y";
        public string IsChange { get; set; } = "N";
        public string ModifyDate { get; set; }
        public string AddInfo { get; set; }
        public string Team { get; set; }
        public int ServerHeaderID { get; set; }
        public int ServerLineID { get; set; }
        public string Guid { get; set; }
    }
}
