/*
 * Response, placed in the Request namespace, returning a BarcodeItemsModel list on top of
 * HttpResult.
 */
using BarcodeServer.Models;
using System.Collections.Generic;

namespace BarcodeServer.Models.Request
{
    public class BarcodeItemsGetRes : HttpResult
    {
        public List<BarcodeItemsModel> BarcodeItems { get; set; }

    }
}
