/*
 * One master save request with two BarcodeModel lists, records to set and records to delete, sent
 * in a single call.
 */
using BarcodeServer.Models;
using System.Collections.Generic;

namespace BarcodeServer.Models.Request
{
    public class BarcodeMasterSetReq
    {
        public List<BarcodeModel> BarcodeModelSet { get; set; }
        public List<BarcodeModel> BarcodeModelDel { get; set; }
    }
}
