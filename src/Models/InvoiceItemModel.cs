/*
 * One scanned line of an invoice, stored as an InvoiceItem row by LocalDB.InvoiceItemInsert, which
 * takes the invoice id from its own argument rather than from InvoiceId; quantities are doubles
 * and dates are text.
 */
namespace BarcodeServer.Models
{
    public class InvoiceItemModel
    {
        public int InvoiceId { get; set; }
        public string ItemId { get; set; }
        public string ItemNm { get; set; }
        public double OrderQty { get; set; }
        public double ScanQty { get; set; }
        public double InstructQty { get; set; }
        public string Location { get; set; }
        public string ExpiryDate { get; set; }
        public string Comment { get; set; }
        public string CreateDate { get; set; }
        public string ModifyDate { get; set; }
        public string ScanDate { get; set; }
    }
}
