/*
 * Save-items response that adds a ResultCount and a BarcodeItemsModel list to HttpResult.
 */
using System.Collections.Generic;

namespace BarcodeServer.Models.Response
{
    public class BarcodeItemsSetRes : HttpResult
    {
        public int ResultCount { get; set; }
        public List<BarcodeItemsModel> BarcodeItems { get; set; }

    }
}
