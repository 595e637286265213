/*
 * Item lookup by team and server header ID, deriving from HttpResult.
 */
namespace BarcodeServer.Models.Request
{
    public class BarcodeItemsGetReq : HttpResult
    {
        public string Team { get; set; }
        public int ServerHeaderID { get; set; }
    }
}
