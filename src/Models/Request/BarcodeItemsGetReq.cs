namespace BarcodeServer.Models.Request
{
    public class BarcodeItemsGetReq : HttpResult2
    {
        public string Team { get; set; }
        public int ServerHeaderID { get; set; }
    }
}
