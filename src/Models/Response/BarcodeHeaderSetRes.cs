/*
 * Save-header response that adds an int Id to the HttpResult members.
 */
namespace BarcodeServer.Models.Response
{
    public class BarcodeHeaderSetRes : HttpResult
    {
        public int Id { get; set; }
    }
}
