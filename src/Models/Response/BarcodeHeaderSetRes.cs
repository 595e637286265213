namespace BarcodeServer.Models.Response
{
    public class BarcodeHeaderSetRes : HttpResult2
    {
        public int Id { get; set; }
    }
}
