/*
 * Calls the remote document conversion REST API. The three queue methods post a gzip-compressed
 * JSON request carrying the file bytes and get back a queue item, whose Id the status, download
 * and delete calls take. Each call builds its own handler, client and message and disposes them
 * inside using blocks. The base address comes from the CONVERSION_API_URI environment variable or
 * a built-in fallback, and every request carries the token from getKey. The platform does the
 * compression and decompression through IAppDelegator, and non-OK responses come back to the
 * caller as null.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SelroZa.Conversion.Document.Types;
using SelroZa.Conversion.Document.Types.Request;
using Newtonsoft.Json;
using pdfConversion.Common;
using pdfConversion.ResX;
using Xamarin.Forms;

namespace pdfConversion
{
    class ConversionUtil
    {
        /// <summary>
        /// Serializes the request, UTF-8 encodes it, compresses it through the platform delegate
        /// and posts it. Returns the parsed queue item on 200 OK; returns null on 404, on missing
        /// content or on any other status.
        /// </summary>
        public async Task<FileConversionQueueItem> ConvertToPDF( string fileName, byte[] fileData, CancellationToken ct)
        {
            var requ = new AddToPDFConversionQueueRequest()
            {
                FileName = fileName,
                FileBytes = fileData,
                Token = getKey()
            };

            // The file bytes travel inside the JSON body, where Newtonsoft.Json writes a byte
            // array as base64; the whole body is compressed before sending.
            string body = JsonConvert.SerializeObject(requ);

            var bytes = Encoding.UTF8.GetBytes(body);

            byte[] data = DependencyService.Get<IAppDelegator>().Compress(bytes);

            using (var handler = getHttpClientHandler())
            {
                using (var client = getClient(handler))
                {
                    client.DefaultRequestHeaders.AcceptEncoding.Clear();
                    // Clearing and re-adding asks for a gzip response; resolveResponse reads
                    // Content-Encoding to decide whether to decompress.
                    client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));

                    var uri = getUri("/DocumentConverter/AddToPDFConversionQueue");

                    using (var message = getMessage(HttpMethod.Post, uri))
                    {
                        message.Content = new ByteArrayContent(data);
                        addGzipHeaders(message);

                        HttpResponseMessage response = await client.SendAsync(message, ct);

                        if (response.StatusCode == System.Net.HttpStatusCode.NotFound
                            || response.Content == null)
                            return null;

                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            var json = await resolveResponse<FileConversionQueueItem>(response);

                            // The event is tracked only after the response body was parsed without
                            // throwing.
                            DependencyService.Get<IAppDelegator>().TrackEvent("Conversion", "ConversionRequested", "PDF");

                            return json;
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as ConvertToPDF, but requests TIFF output at a target resolution of 100; any
        /// status other than 200 OK yields null.
        /// </summary>
        public async Task<FileConversionQueueItem> ConvertToTIFF(string fileName, byte[] fileData, CancellationToken ct)
        {
            var requ = new AddToTIFFConversionQueueRequest()
            {
                FileName = fileName,
                FileBytes = fileData,
                Token = getKey(),
                TargetResolution = 100
            };

            string body = JsonConvert.SerializeObject(requ);

            var bytes = Encoding.UTF8.GetBytes(body);

            byte[] data = DependencyService.Get<IAppDelegator>().Compress(bytes);

            using (var handler = getHttpClientHandler())
            {
                using (var client = getClient(handler))
                {
                    client.DefaultRequestHeaders.AcceptEncoding.Clear();
                    client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));

                    var uri = getUri("/DocumentConverter/AddToTIFFConversionQueue");

                    using (var message = getMessage(HttpMethod.Post, uri))
                    {
                        message.Content = new ByteArrayContent(data);
                        addGzipHeaders(message);

                        HttpResponseMessage response = await client.SendAsync(message, ct);

                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            var json = await resolveResponse<FileConversionQueueItem>(response);

                            DependencyService.Get<IAppDelegator>().TrackEvent("Conversion", "ConversionRequested", "TIFF");

                            return json;
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same flow and null rules as ConvertToPDF, requesting DOCX output.
        /// </summary>
        public async Task<FileConversionQueueItem> ConvertToDocX(string fileName, byte[] fileData, CancellationToken ct)
        {
            var requ = new AddToDOCXConversionQueueRequest()
            {
                FileName = fileName,
                FileBytes = fileData,
                Token = getKey()
            };

            string body = JsonConvert.SerializeObject(requ);

            var bytes = Encoding.UTF8.GetBytes(body);

            byte[] data = DependencyService.Get<IAppDelegator>().Compress(bytes);

            using (var handler = getHttpClientHandler())
            {
                using (var client = getClient(handler))
                {
                    client.DefaultRequestHeaders.AcceptEncoding.Clear();
                    client.DefaultRequestHeaders.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));

                    var uri = getUri("/DocumentConverter/AddToDOCXConversionQueue");

                    using (var message = getMessage(HttpMethod.Post, uri))
                    {
                        message.Content = new ByteArrayContent(data);
                        addGzipHeaders(message);

                        HttpResponseMessage response = await client.SendAsync(message, ct);

                        if (response.StatusCode == System.Net.HttpStatusCode.NotFound
                            || response.Content == null)
                        {
                            return null;
                        }

                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {

                            var json = await resolveResponse<FileConversionQueueItem>(response);

                            DependencyService.Get<IAppDelegator>().TrackEvent("Conversion", "ConversionRequested", "DOCX");

                            return json;
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses the JSON status on 200 OK and returns null for any other status; the body is read
        /// as plain text without checking Content-Encoding.
        /// </summary>
        public async Task<ConversionTaskStatus> CheckStatus(string taskId, CancellationToken ct)
        {
            string api = "/DocumentConverter/CheckConversionStatus?taskId=";
            // The task id and key are appended as-is; for id abc this gives the base address, then
            // /api/DocumentConverter/CheckConversionStatus?taskId=abc&token=, then the key.
            string uri = getUri(api) + taskId + "&token=" + getKey();

            using (var handler = getHttpClientHandler())
            {
                using (var client = getClient(handler))
                {
                    using (var message = getMessage(HttpMethod.Get, uri))
                    {
                        HttpResponseMessage response = await client.SendAsync(message, ct);

                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            string responseAsString = await response.Content.ReadAsStringAsync();

                            var json = JsonConvert.DeserializeObject<ConversionTaskStatus>(responseAsString);

                            return json;
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends a DELETE and ignores the response status; the event is tracked after any completed
        /// response, while a thrown exception skips the tracking.
        /// </summary>
        public async Task DeleteConversionTask(string taskId, CancellationToken ct)
        {
            string api = "/DocumentConverter/DeleteTask?taskId=";
            string uri = getUri(api) + taskId + "&token=" + getKey();

            using (var handler = getHttpClientHandler())
            {
                using (var client = getClient(handler))
                {
                    using (var message = getMessage(HttpMethod.Delete, uri))
                    {
                        await client.SendAsync(message, ct);
                    }
                }
            }

            DependencyService.Get<IAppDelegator>().TrackEvent("Conversion", "ConversionDeleted", "");
        }

        /// <summary>
        /// The start event is tracked before the request; on 200 OK the raw body is always passed
        /// to DeCompress, whatever the response headers say.
        /// </summary>
        public async Task<byte[]> DownloadFile(string taskId, CancellationToken ct)
        {
            DependencyService.Get<IAppDelegator>().TrackEvent("Conversion", "ConversionDownloadStart", "");

            string api = "/DocumentConverter/DownloadResult?taskId=";
            string uri = getUri(api) + taskId + "&token=" + getKey();

            using (var handler = getHttpClientHandler())
            {
                using (var client = getClient(handler))
                {
                    using (var message = getMessage(HttpMethod.Get, uri))
                    {
                        HttpResponseMessage response = await client.SendAsync(message, ct);

                        if (response.StatusCode == System.Net.HttpStatusCode.OK)
                        {
                            byte[] bytes = await response.Content.ReadAsByteArrayAsync();
                            byte[] data = DependencyService.Get<IAppDelegator>().DeCompress(bytes);

                            DependencyService.Get<IAppDelegator>().TrackEvent("Conversion", "ConversionDownloaded", "");

                            return data;
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The handler's automatic decompression is off, so the body is decompressed here only when
        /// Content-Encoding lists gzip; otherwise it is read as text. The resulting string is then
        /// deserialized as JSON into T.
        /// </summary>
        private async Task<T> resolveResponse<T>(HttpResponseMessage response)
        {
            string responseAsString;

            if (response.Content.Headers.ContentEncoding.Any(x => x == "gzip"))
            {
                byte[] bytes = await response.Content.ReadAsByteArrayAsync();
                byte[] dataDec = DependencyService.Get<IAppDelegator>().DeCompress(bytes);
                bytes = null;
                responseAsString = Encoding.UTF8.GetString(dataDec, 0, dataDec.Length);
                // Nulling the local arrays drops this method's references to both buffers before
                // the JSON is deserialized.
                dataDec = null;
            }
            else
            {
                responseAsString = await response.Content.ReadAsStringAsync();
            }

            var json = JsonConvert.DeserializeObject<T>(responseAsString);

            return json;
        }

        /// <summary>
        /// Marks the body as gzip-compressed JSON and asks for a gzip reply. Accept-Encoding is a
        /// request header, so adding it to the content headers can return false; in that case it
        /// goes on the message headers.
        /// </summary>
        private void addGzipHeaders(HttpRequestMessage message)
        {
            message.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");
            message.Content.Headers.ContentEncoding.Add("gzip");

            bool res = message.Content.Headers.TryAddWithoutValidation("Accept-Encoding", "gzip");

            if (!res)
            {
                message.Headers.AcceptEncoding.Add(new StringWithQualityHeaderValue("gzip"));
            }
        }

        private string getUri(string path)
        {
            // Joins the base address, /api and the path; the environment variable, when set,
            // replaces the fallback base.
            return (Environment.GetEnvironmentVariable("CONVERSION_API_URI") ?? "https://conversion-api.service.example") + "/api" + path;
        }

        private HttpClientHandler getHttpClientHandler()
        {
            // A new handler per call, with proxy use off and automatic decompression off, because
            // responses are decompressed by hand through the platform delegate.
            var handler = new HttpClientHandler
            {
                UseProxy = false,
                AutomaticDecompression = DecompressionMethods.None
            };

           // Manual mode stops automatic client certificate selection, and no certificate is added
           // here.
           handler.ClientCertificateOptions = ClientCertificateOption.Manual;
            // The server certificate is accepted only when the platform reports no SSL policy
            // errors.
            handler.ServerCertificateCustomValidationCallback = (httpRequestMessage, cert, certChain, policyErrors) => { return policyErrors == SslPolicyErrors.None; };

            return handler;
        }

        private HttpClient getClient(HttpClientHandler handler)
        {
            var client = new HttpClient(handler);
            // A request may run for up to 15 minutes; going past that throws
            // TaskCanceledException, which DoConversion handles like a user cancel and returns
            // false.
            client.Timeout = TimeSpan.FromMinutes(15);

            return client;
        }

        private HttpRequestMessage getMessage(HttpMethod method, string uri)
        {
            var message = new HttpRequestMessage(method, uri);

            // Each message gets the fixed user agent and an Accept header for JSON, including the
            // download call.
            if (!message.Headers.Contains("user-agent"))
            {
                message.Headers.Add("user-agent", "PdfConversionSuiteWP1");
            }

            message.Headers.Add("Accept", "application/json");

            return message;
        }

        /// <summary>
        /// Supplies the API token placed in each request body or query string.
        /// </summary>
        private string getKey()
        {
            return "YOUR_API_TOKEN";
        }
    }
}
