/*
 * Adds the invoice fields to the partial BarcodeHeaderModel: title, date, user, two free remarks,
 * and the scanner's MobileUdid and MobileHeaderId.
 */
namespace BarcodeServer.Models
{
    public partial class BarcodeHeaderModel
    {
        public int InvoiceID { get; set; }
        public string InvoiceTitle { get; set; }
        public string InvoiceDate { get; set; }
        public string UserName { get; set; }
        public string HeadRemark1 { get; set; }
        public string HeadRemark2 { get; set; }
        public string MobileUdid { get; set; }
        public int MobileHeaderId { get; set; }
    }
}
