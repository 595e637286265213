using System.Collections.Generic;

namespace BarcodeServer.Models.Response
{
    public class BarcodeHeaderGetRes : HttpResult2
    {
        public List<BarcodeHeaderModel> BarcodeHeaders { get; set; }

    }
}
