namespace BarcodeServer.Models
{
    public class BarcodeHeaderModel
    {
        public int ID { get; set; }
        public int InvoiceID { get; set; }
        public string InvoiceTitle { get; set; }
        public string InvoiceDate { get; set; }
        public string UserName { get; set; }
        public string IsInspection { get; set; }
        public string IsUse { get; set; } = "Y";
        public string HeadRemark1 { get; set; }
        public string HeadRemark2 { get; set; }
        public string CreateDate { get; set; }
        public string Team { get; set; }
        public string MobileUdid { get; set; }
        public int MobileHeaderId { get; set; }
    }
}
