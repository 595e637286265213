/*
 * A reply's Code, "00" unless set, and its Message, empty unless set.
 */
namespace BarcodeServer.Models
{
    public class HttpResult
    {
        public string Code { get; set; } = "00";
        public string Message { get; set; } = string.Empty;
    }
}
