/*
 * Calls a remote HTTP API that reads, saves and deletes barcode headers, items and master data,
 * and looks up team admin details. Each call is a POST to a fixed path with a code query
 * parameter, resolved against the base URI that the Instance getter refreshes from GlobalSetting.
 * The Team and AccessKey headers come from the registry under HKCU\Software\BarcodeServer, except
 * in GetTeamAdmin, which takes them from its request. A failure inside SendRequestAsync is
 * returned, not thrown. An HTTP error gives a Code holding the status and a Message holding the
 * body. Any other exception gives Code "99" and its message.
 */
using BarcodeServer.Models;
using BarcodeServer.Models.Request;
using BarcodeServer.Models.Response;
using Microsoft.Win32;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BarcodeServer.Services
{
    public class AzureFunctionService : BaseHttpService
    {
        /// <summary>
        /// Creating this instance also runs the BaseHttpService constructor, which sets the JSON
        /// serializer settings.
        /// </summary>
        private readonly static AzureFunctionService instance = new AzureFunctionService();
        /// <summary>
        /// This is static and shared by all calls, and it stays null until Instance has been read
        /// at least once.
        /// </summary>
        private static Uri _baseUri;

        public static AzureFunctionService Instance
        {
            get
            {
                // The API address is re-read on every access, so a changed ApiUri applies to the
                // next call made through Instance. A reference kept from an earlier access uses
                // whatever value was set last.
                _baseUri = new Uri(GlobalSetting.Instance.ApiUri);
                return instance;
            }
        }
        /// <summary>
        /// Creating an object here does not set _baseUri, so the request methods need Instance to
        /// have been read first.
        /// </summary>
        public AzureFunctionService() { }

        /// <summary>
        /// Unlike the other methods, this sends the Team and AccessKey from the request itself,
        /// which is also posted as the body.
        /// </summary>
        public async Task<TeamAdminGetRes> GetTeamAdmin(TeamInfo req, CancellationToken token)
        {
            // The path starts with "/", so it replaces any path in the base URI and keeps only the
            // scheme, host and port. This URI is built before the try, so a failure here reaches
            // the caller.
            Uri requestUri = new Uri(_baseUri, "/api/TeamAdminGetFun?code=YOUR_TEAM_ADMIN_GET_FUNCTION_KEY");

            try
            {
                System.Collections.Generic.IDictionary<string, string> headers = new System.Collections.Generic.Dictionary<string, string>{
                    { "Team", req.Team },
                    { "AccessKey", req.AccessKey },
                };
                // The response is deserialized into TeamAdminGetRes. A cancelled token surfaces as
                // an exception that the catch blocks below handle.
                return await SendRequestAsync<TeamAdminGetRes>(requestUri, System.Net.Http.HttpMethod.Post, headers, req, token);
            }
            catch (ApiException ae)
            {
                // A non-success status arrives as ApiException, so Code holds the status as text,
                // such as "404", and Message holds the raw response body.
                return new TeamAdminGetRes
                {
                    Code = ae.StatusCode.ToString(),
                    Message = ae.Content,
                };
            }
            catch (Exception er)
            {
                // "99" marks a failure with no HTTP status, such as a network error, a cancelled
                // token or response text that is not valid JSON.
                return new TeamAdminGetRes
                {
                    Code = "99",
                    Message = er.Message,
                };
            }
        }

        #region barcodeheader
        /// <summary>
        /// 바코드 헤더 정보 삭제
        /// </summary>
        /// <param name="req"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task<BarcodeHeaderDelRes> DelBarcodeHeader(BarcodeHeaderDelReq req, CancellationToken token)
        {
            // Posts req to the header delete path, resolved against the host as in GetTeamAdmin.
            Uri requestUri = new Uri(_baseUri, "/api/BarcodeHeaderDelFun?code=YOUR_BARCODE_HEADER_DEL_FUNCTION_KEY");

            try
            {
                // The registry is read on every call, so a change there applies to the next
                // request. If the key itself is missing, GetValue returns null instead of the ""
                // default.
                string team = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "Team", "");
                string accesskey = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "AccessKey", "");

                // SendRequestAsync URL-encodes these values before adding them as request headers.
                System.Collections.Generic.IDictionary<string, string> headers = new System.Collections.Generic.Dictionary<string, string>{
                    { "Team", team },
                    { "AccessKey", accesskey },
                };
                return await SendRequestAsync<BarcodeHeaderDelRes>(requestUri, System.Net.Http.HttpMethod.Post, headers, req, token);
            }
            catch (ApiException ae)
            {
                return new BarcodeHeaderDelRes
                {
                    Code = ae.StatusCode.ToString(),
                    Message = ae.Content,
                };
            }
            catch (Exception er)
            {
                return new BarcodeHeaderDelRes
                {
                    Code = "99",
                    Message = er.Message,
                };
            }
        }

        /// <summary>
        /// 바코드 헤더 정보 가져오기
        /// </summary>
        /// <param name="req"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task<BarcodeHeaderGetRes> GetBarcodeHeader(BarcodeHeaderGetReq req, CancellationToken token)
        {
            // Posts req to the header read path. The result holds whatever the API returns in
            // BarcodeHeaderGetRes.
            Uri requestUri = new Uri(_baseUri, "/api/BarcodeHeaderGetFun?code=YOUR_BARCODE_HEADER_GET_FUNCTION_KEY");

            try
            {
                string team = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "Team", "");
                string accesskey = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "AccessKey", "");

                // Because the values are URL-encoded, a team name containing spaces or Korean text
                // reaches the API in escaped form.
                System.Collections.Generic.IDictionary<string, string> headers = new System.Collections.Generic.Dictionary<string, string>{
                    { "Team", team },
                    { "AccessKey", accesskey },
                };
                return await SendRequestAsync<BarcodeHeaderGetRes>(requestUri, System.Net.Http.HttpMethod.Post, headers, req, token);
            }
            catch (ApiException ae)
            {
                return new BarcodeHeaderGetRes
                {
                    Code = ae.StatusCode.ToString(),
                    Message = ae.Content,
                };
            }
            catch (Exception er)
            {
                // A cancelled token also ends here, so cancellation is reported as Code "99"
                // instead of reaching the caller.
                return new BarcodeHeaderGetRes
                {
                    Code = "99",
                    Message = er.Message,
                };
            }
        }

        /// <summary>
        /// 바코드 헤더 정보 저장
        /// </summary>
        /// <param name="req"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task<BarcodeHeaderSetRes> SetBarcodeHeader(BarcodeHeaderSetReq req, CancellationToken token)
        {
            // Posts req to the header save path.
            Uri requestUri = new Uri(_baseUri, "/api/BarcodeHeaderSetFun?code=YOUR_BARCODE_HEADER_SET_FUNCTION_KEY");

            try
            {
                // If these values are absent, the request is still sent, with empty or null header
                // values.
                string team = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "Team", "");
                string accesskey = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "AccessKey", "");

                System.Collections.Generic.IDictionary<string, string> headers = new System.Collections.Generic.Dictionary<string, string>{
                    { "Team", team },
                    { "AccessKey", accesskey },
                };
                // A success status with a body that is not valid JSON throws inside
                // SendRequestAsync and is reported through the "99" branch.
                return await SendRequestAsync<BarcodeHeaderSetRes>(requestUri, System.Net.Http.HttpMethod.Post, headers, req, token);
            }
            catch (ApiException ae)
            {
                return new BarcodeHeaderSetRes
                {
                    Code = ae.StatusCode.ToString(),
                    Message = ae.Content,
                };
            }
            catch (Exception er)
            {
                return new BarcodeHeaderSetRes
                {
                    Code = "99",
                    Message = er.Message,
                };
            }
        }
        #endregion barcodeheader

        #region barcodeitems
        /// <summary>
        /// 바코드 헤더 정보 아이템 가져오기
        /// </summary>
        /// <param name="req"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task<BarcodeItemsGetRes> GetBarcodeItems(BarcodeItemsGetReq req, CancellationToken token)
        {
            // Posts req to the items read path.
            Uri requestUri = new Uri(_baseUri, "/api/BarcodeItemsGetFun?code=YOUR_BARCODE_ITEMS_GET_FUNCTION_KEY");

            try
            {
                string team = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "Team", "");
                string accesskey = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "AccessKey", "");

                System.Collections.Generic.IDictionary<string, string> headers = new System.Collections.Generic.Dictionary<string, string>{
                    { "Team", team },
                    { "AccessKey", accesskey },
                };
                // The response body is read as a stream straight into BarcodeItemsGetRes.
                return await SendRequestAsync<BarcodeItemsGetRes>(requestUri, System.Net.Http.HttpMethod.Post, headers, req, token);
            }
            catch (ApiException ae)
            {
                return new BarcodeItemsGetRes
                {
                    Code = ae.StatusCode.ToString(),
                    Message = ae.Content,
                };
            }
            catch (Exception er)
            {
                return new BarcodeItemsGetRes
                {
                    Code = "99",
                    Message = er.Message,
                };
            }
        }

        /// <summary>
        /// 바코드 헤더 정보 아이템 삭제
        /// </summary>
        /// <param name="req"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task<BarcodeItemsDelRes> DelBarcodeItems(BarcodeItemsDelReq req, CancellationToken token)
        {
            // Posts req to the items delete path.
            Uri requestUri = new Uri(_baseUri, "/api/BarcodeItemsDelFun?code=YOUR_BARCODE_ITEMS_DEL_FUNCTION_KEY");

            try
            {
                string team = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "Team", "");
                string accesskey = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "AccessKey", "");

                System.Collections.Generic.IDictionary<string, string> headers = new System.Collections.Generic.Dictionary<string, string>{
                    { "Team", team },
                    { "AccessKey", accesskey },
                };
                // The await covers the whole round trip, so any failure during it comes back as a
                // response object from one of the catch blocks.
                return await SendRequestAsync<BarcodeItemsDelRes>(requestUri, System.Net.Http.HttpMethod.Post, headers, req, token);
            }
            catch (ApiException ae)
            {
                return new BarcodeItemsDelRes
                {
                    Code = ae.StatusCode.ToString(),
                    Message = ae.Content,
                };
            }
            catch (Exception er)
            {
                return new BarcodeItemsDelRes
                {
                    Code = "99",
                    Message = er.Message,
                };
            }
        }

        /// <summary>
        /// 바코드 헤더 정보 아이템 저장
        /// </summary>
        /// <param name="req"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task<BarcodeItemsSetRes> SetBarcodeItems(BarcodeItemsSetReq req, CancellationToken token)
        {
            // Posts req to the items save path.
            Uri requestUri = new Uri(_baseUri, "/api/BarcodeItemsSetFun?code=YOUR_BARCODE_ITEMS_SET_FUNCTION_KEY");

            try
            {
                string team = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "Team", "");
                string accesskey = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "AccessKey", "");

                System.Collections.Generic.IDictionary<string, string> headers = new System.Collections.Generic.Dictionary<string, string>{
                    { "Team", team },
                    { "AccessKey", accesskey },
                };
                // The body is serialized fully into memory before sending, so the whole item list
                // is held there while the request runs.
                return await SendRequestAsync<BarcodeItemsSetRes>(requestUri, System.Net.Http.HttpMethod.Post, headers, req, token);
            }
            catch (ApiException ae)
            {
                return new BarcodeItemsSetRes
                {
                    Code = ae.StatusCode.ToString(),
                    Message = ae.Content,
                };
            }
            catch (Exception er)
            {
                return new BarcodeItemsSetRes
                {
                    Code = "99",
                    Message = er.Message,
                };
            }
        }
        #endregion barcodeitems

        #region barcodemaster
        /// <summary>
        /// 바코드 마스트 저장
        /// </summary>
        /// <param name="req"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task<BarcodeMasterSetRes> SetBarcodeMaster(BarcodeMasterSetReq req, CancellationToken token)
        {
            // Posts req to the master save path.
            Uri requestUri = new Uri(_baseUri, "/api/BarcodeMasterSetFun?code=YOUR_BARCODE_MASTER_SET_FUNCTION_KEY");

            try
            {
                string team = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "Team", "");
                string accesskey = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "AccessKey", "");

                System.Collections.Generic.IDictionary<string, string> headers = new System.Collections.Generic.Dictionary<string, string>{
                    { "Team", team },
                    { "AccessKey", accesskey },
                };
                return await SendRequestAsync<BarcodeMasterSetRes>(requestUri, System.Net.Http.HttpMethod.Post, headers, req, token);
            }
            catch (ApiException ae)
            {
                // Code here is the status as text, so callers compare it as a string, for example
                // "500".
                return new BarcodeMasterSetRes
                {
                    Code = ae.StatusCode.ToString(),
                    Message = ae.Content,
                };
            }
            catch (Exception er)
            {
                return new BarcodeMasterSetRes
                {
                    Code = "99",
                    Message = er.Message,
                };
            }
        }

        /// <summary>
        /// 바코드 마스트 가져오기
        /// </summary>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task<BarcodeMasterGetRes> GetBarcodeMaster(CancellationToken token)
        {
            // Posts to the master read path with no request object, sending only the Team and
            // AccessKey headers.
            Uri requestUri = new Uri(_baseUri, "/api/BarcodeMasterGetFun?code=YOUR_BARCODE_MASTER_GET_FUNCTION_KEY");

            try
            {
                string team = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "Team", "");
                string accesskey = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "AccessKey", "");

                System.Collections.Generic.IDictionary<string, string> headers = new System.Collections.Generic.Dictionary<string, string>{
                    { "Team", team },
                    { "AccessKey", accesskey },
                };
                // A null body leaves the request with no content, so no Content-Type header is
                // sent.
                return await SendRequestAsync<BarcodeMasterGetRes>(requestUri, System.Net.Http.HttpMethod.Post, headers, null, token);
            }
            catch (ApiException ae)
            {
                return new BarcodeMasterGetRes
                {
                    Code = ae.StatusCode.ToString(),
                    Message = ae.Content,
                };
            }
            catch (Exception er)
            {
                return new BarcodeMasterGetRes
                {
                    Code = "99",
                    Message = er.Message,
                };
            }
        }

        /// <summary>
        /// 바코드 마스트 삭제
        /// </summary>
        /// <param name="req"></param>
        /// <param name="token"></param>
        /// <returns></returns>
        public async Task<BarcodeMasterDelRes> DelBarcodeMaster(BarcodeMasterDelReq req, CancellationToken token)
        {
            // Posts req to the master delete path.
            Uri requestUri = new Uri(_baseUri, "/api/BarcodeMasterDelFun?code=YOUR_BARCODE_MASTER_DEL_FUNCTION_KEY");

            try
            {
                string team = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "Team", "");
                string accesskey = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\BarcodeServer", "AccessKey", "");

                System.Collections.Generic.IDictionary<string, string> headers = new System.Collections.Generic.Dictionary<string, string>{
                    { "Team", team },
                    { "AccessKey", accesskey },
                };
                return await SendRequestAsync<BarcodeMasterDelRes>(requestUri, System.Net.Http.HttpMethod.Post, headers, req, token);
            }
            catch (ApiException ae)
            {
                return new BarcodeMasterDelRes
                {
                    Code = ae.StatusCode.ToString(),
                    Message = ae.Content,
                };
            }
            catch (Exception er)
            {
                // As in every method here, errors come back through Code and Message, so a caller
                // checks Code instead of catching exceptions.
                return new BarcodeMasterDelRes
                {
                    Code = "99",
                    Message = er.Message,
                };
            }
        }
        #endregion barcodemaster

    }
}
