/*
 * Response returning a list of BarcodeHeaderModel alongside the HttpResult members.
 */
using System.Collections.Generic;

namespace BarcodeServer.Models.Response
{
    public class BarcodeHeaderGetRes : HttpResult
    {
        public List<BarcodeHeaderModel> BarcodeHeaders { get; set; }

    }
}
