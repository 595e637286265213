/*
 * Request wrapper carrying the list of BarcodeModel master records to delete.
 */
using BarcodeServer.Models;
using System.Collections.Generic;

namespace BarcodeServer.Models.Request
{
    public class BarcodeMasterDelReq
    {
        public List<BarcodeModel> BarcodeModels { get; set; }
    }
}
