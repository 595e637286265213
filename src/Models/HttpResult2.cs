namespace BarcodeServer.Models
{
    public class HttpResult2
    {
        public string Code { get; set; } = "00";
        public string Message { get; set; } = string.Empty;
    }
}
