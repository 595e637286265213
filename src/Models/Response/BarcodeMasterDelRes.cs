/*
 * Delete-master response with no members beyond those inherited from HttpResult.
 */
namespace BarcodeServer.Models.Response
{
    public class BarcodeMasterDelRes : HttpResult
    {
    }
}
