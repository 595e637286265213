/*
 * Describes one invoice header with its device UDID and its header IDs on both device and server.
 * New instances default to an empty UserName, IsInspection "N", IsUse "Y" and ServerHeaderID -1.
 */
namespace BarcodeServer.Models
{
    public class InvoiceModel
    {
        public int InvoiceId { get; set; }
        public string InvoiceDate { get; set; }
        public string InvoiceTitle { get; set; }
        public string MobileUdid { get; set; }
        public int MobileHeaderId { get; set; }
        public string UserName { get; set; } = "";
        public string IsInspection { get; set; } = "N";
        public string IsUse { get; set; } = "Y";
        public int ServerHeaderID { get; set; } = -1;
        public string CreateDate { get; set; }
        public string Team { get; set; }
    }
}
