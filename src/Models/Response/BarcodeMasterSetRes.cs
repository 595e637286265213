/*
 * Set-master response returning a list of BarcodeModel records alongside HttpResult.
 */
using BarcodeServer.Models;
using System.Collections.Generic;

namespace BarcodeServer.Models.Response
{
    public class BarcodeMasterSetRes : HttpResult
    {
        public List<BarcodeModel> BarcodeModels { get; set; }
    }
}
