/*
 * Provides the JSON-over-HTTP plumbing that AzureFunctionService builds on. SendRequestAsync uses
 * one lazily created HttpClient, turns the request object into camelCase JSON through
 * CreateHttpContent and SerializeJsonIntoStream, and adds URL-encoded headers. It then either
 * deserializes a success body into T or throws ApiException with the status and body text. The
 * serializer settings sit in a static field that the instance constructor sets, so they exist only
 * after some BaseHttpService object has been created.
 */
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace BarcodeServer.Services
{
    public class BaseHttpService
    {
        /// <summary>
        /// Outgoing property names are written in camelCase. Responses are read with a default
        /// serializer, which matches property names without regard to case.
        /// </summary>
        private static DefaultContractResolver contractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() };
        /// <summary>
        /// One HttpClient serves the whole process and is created on first use.
        /// ExecutionAndPublication makes sure only one is built even when threads race.
        /// </summary>
        private static readonly Lazy<HttpClient> _httpClient = new Lazy<HttpClient>(() => new HttpClient
        {
            DefaultRequestHeaders =
              {
                Accept =
                {
                  new MediaTypeWithQualityHeaderValue("application/json")
                },
              }
        }, LazyThreadSafetyMode.ExecutionAndPublication);
        private static JsonSerializerSettings _serializerOptions;

        /// <summary>
        /// Each construction replaces the shared static settings with an equal new object.
        /// </summary>
        public BaseHttpService()
        {
            _serializerOptions = new JsonSerializerSettings
            {
                ContractResolver = contractResolver,
                Formatting = Formatting.Indented
            };
        }

        /// <summary>
        /// SendRequestAsync passes no token, so every request clears the Authorization default on
        /// the shared client.
        /// </summary>
        private static HttpClient GetOrCreateHttpClient(string token = "")
        {
            HttpClient httpClient = _httpClient.Value;
            if (!string.IsNullOrEmpty(token))
            {
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
            else
            {
                httpClient.DefaultRequestHeaders.Authorization = null;
            }
            return httpClient;
        }

        public static async Task<T> SendRequestAsync<T>(Uri url, HttpMethod httpMethod, System.Collections.Generic.IDictionary<string, string> headers, object requestData, CancellationToken cancellationToken)
        {
            T result = default(T);

            if (httpMethod == null)
            {
                httpMethod = HttpMethod.Post;
            }

            HttpClient httpClient = GetOrCreateHttpClient();
            HttpRequestMessage httpRequestMessage = new HttpRequestMessage(httpMethod, url);

            if (requestData != null)
            {
                httpRequestMessage.Content = CreateHttpContent(requestData);
            }

            if (headers != null)
            {
                foreach (var header in headers)
                {
                    // Values are URL-encoded as UTF-8, so a team "A B" is sent as "A+B" and
                    // non-ASCII text as %-escapes.
                    httpRequestMessage.Headers.TryAddWithoutValidation(header.Key, HttpUtility.UrlEncode(header.Value, Encoding.UTF8));
                }
            }

            // The call returns once the headers arrive, and the body is then read as a stream.
            HttpResponseMessage response = await httpClient.SendAsync(httpRequestMessage, HttpCompletionOption.ResponseHeadersRead, cancellationToken).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                result = DeserializeJsonFromStream<T>(await response.Content.ReadAsStreamAsync());
            }
            else
            {
                string content = await StreamToStringAsync(await response.Content.ReadAsStreamAsync());
                // Any status outside 200–299 throws, carrying the number, such as 500, and the raw
                // body.
                throw new ApiException { StatusCode = (int)response.StatusCode, Content = content };
            }

            return result;
        }
        private static async Task<string> StreamToStringAsync(Stream stream)
        {
            string content = null;

            if (stream != null)
            {
                using (var sr = new StreamReader(stream))
                {
                    content = await sr.ReadToEndAsync();
                }
            }

            return content;
        }

        private static T DeserializeJsonFromStream<T>(Stream stream)
        {
            // A null or unreadable stream gives default(T), which is null for reference types.
            if (stream == null || !stream.CanRead)
            {
                return default(T);
            }

            using (StreamReader sr = new StreamReader(stream))
            using (JsonTextReader jtr = new JsonTextReader(sr))
            {
                var jsonSerializer = new JsonSerializer();
                return jsonSerializer.Deserialize<T>(jtr);
            }
        }

        public static void SerializeJsonIntoStream(object value, Stream stream)
        {
            // leaveOpen true keeps the MemoryStream usable after the writer is disposed, and
            // UTF8Encoding(false) writes no byte-order mark.
            using (var sw = new StreamWriter(stream, new UTF8Encoding(false), 1024, true))
            using (JsonTextWriter jsonTextWriter = new JsonTextWriter(sw)
            {
                Formatting = Formatting.None,
            })
            {
                var js = JsonSerializer.Create(_serializerOptions);
                js.Serialize(jsonTextWriter, value);
                jsonTextWriter.Flush();
            }
        }

        private static HttpContent CreateHttpContent(object content)
        {
            HttpContent httpContent = null;

            if (content != null)
            {
                MemoryStream stream = new MemoryStream();
                SerializeJsonIntoStream(content, stream);
                // Rewinds to the start so that StreamContent sends the JSON just written.
                stream.Seek(offset: 0, loc: SeekOrigin.Begin);
                httpContent = new StreamContent(stream);
                var mediaTypeHeaderValue = new MediaTypeHeaderValue("application/json");
                // The header becomes "application/json; charset=UTF-8".
                mediaTypeHeaderValue.CharSet = "UTF-8";
                httpContent.Headers.ContentType = mediaTypeHeaderValue;
            }

            return httpContent;
        }
    }
}
