/*
 * Holds one barcode header as read from a client's JSON, with a DisplayName that puts the item
 * count in front of the title.
 */
using System;

namespace BarcodeServer.Models
{
    public partial class BarcodeHeaderModel
    {
        public int ID { get; set; }
        public string Title { get; set; }
        public string HeaderDate { get; set; }
        public int ItemCount { get; set; }
        public string Team { get; set; } = "";
        public string User { get; set; } = "";
        public string IsUse { get; set; } = "Y";
        public DateTime CreateDate { get; set; }
        public string DisplayName
        {
            // For ItemCount 3 and Title "Inbound", this gives "(3)Inbound".
            get { return "(" + ItemCount.ToString() + ")" + Title; }
        }
        public string IsInspection { get; set; }
        public int ServerHeaderID { get; set; }
    }
}
