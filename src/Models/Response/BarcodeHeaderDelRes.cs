/*
 * Delete-header response with no members beyond those inherited from HttpResult.
 */
namespace BarcodeServer.Models.Response
{
    public class BarcodeHeaderDelRes : HttpResult
    {
    }
}
