using BarcodeServer.Models;
using System.Collections.Generic;

namespace BarcodeServer.Models.Request
{
    public class BarcodeItemsGetRes : HttpResult2
    {
        public List<BarcodeItemsModel> BarcodeItems { get; set; }

    }
}
