/*
 * Request naming a server header ID and the list of BarcodeItemsModel lines to delete under it.
 */
using BarcodeServer.Models;
using System.Collections.Generic;

namespace BarcodeServer.Models.Request
{
    public class BarcodeItemsDelReq
    {
        public int ServerHeaderID { get; set; }
        public List<BarcodeItemsModel> BarcodeItems { get; set; }
    }
}
