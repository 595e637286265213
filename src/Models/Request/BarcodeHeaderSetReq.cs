/*
 * Request wrapper carrying one BarcodeHeaderModel, the header to save.
 */
using BarcodeServer.Models;

namespace BarcodeServer.Models.Request
{
    public class BarcodeHeaderSetReq
    {
        public BarcodeHeaderModel BarcodeHeader { get; set; }
    }
}
