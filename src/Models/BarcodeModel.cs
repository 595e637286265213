/*
 * Describes one master barcode record with its category, location, team, and created and modified
 * dates stored as strings. ServerID starts at -1 rather than 0. DelCheck is a plain flag, and
 * AlterBarcode with AlterQty holds one alternate code and its quantity.
 */
namespace BarcodeServer.Models
{
    public class BarcodeModel
    {
        public bool DelCheck { get; set; }
        public int ID { get; set; }
        public int ServerID { get; set; } = -1;
        public string Barcode { get; set; }
        public string BarcodeName { get; set; }
        public string Category { get; set; }
        public string Location { get; set; }
        public string Comment { get; set; }
        public string IsUse { get; set; }
        public string Team { get; set; }
        public string AddInfo { get; set; }
        public string CreatedDate { get; set; }
        public string ModifiedDate { get; set; }
        public string LineGuid { get; set; }
        public string AlterBarcode { get; set; }
        public int AlterQty { get; set; }
    }
}
