/*
 * Request carrying a server header ID and the item lines to save under it.
 */
using System.Collections.Generic;

namespace BarcodeServer.Models.Request
{
    public class BarcodeItemsSetReq
    {
        public int ServerHeaderID { get; set; }
        public List<BarcodeItemsModel> BarcodeItems { get; set; }
    }
}
