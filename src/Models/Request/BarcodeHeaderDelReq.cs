/*
 * Request wrapper carrying one BarcodeHeaderModel, the header to delete.
 */
using BarcodeServer.Models;

namespace BarcodeServer.Models.Request
{
    public class BarcodeHeaderDelReq
    {
        public BarcodeHeaderModel BarcodeHeader { get; set; }
    }
}
