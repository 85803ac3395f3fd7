/*
 * Sends battery test data to an HTTP service that stores it as blobs, and asks that service
 * whether a named blob already exists. Both calls check the base URL given at construction and
 * create a new HttpClient for each request. Each call then blocks until the response arrives. A
 * missing base URL or a non-success status code surfaces as VelbebexAzureProxyAccessException. The
 * existence query reads the JSON response body into a BlobExistsResponse.
 */
using System;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Velbebex.Common;

namespace BatteryTest.AzureProxy
{
    /// <summary>
    /// Holds the JSON body returned by the existence query; Json.NET fills BlobExists by matching
    /// the property name.
    /// </summary>
    public class BlobExistsResponse
    {
        public bool BlobExists { get; set; }
    }
    
    public class VelbebexAzureProxy
    {
        private readonly string _velbebexBaseUrl;
        private readonly JsonSerializerSettings _jsonSerializerSettings;

        public VelbebexAzureProxy(string baseUrl)
        {
            _velbebexBaseUrl = baseUrl;
            
            //Create Json serialize settings to format enums as strings
            _jsonSerializerSettings = new JsonSerializerSettings
            {
                Formatting = Formatting.Indented
            };

            _jsonSerializerSettings.Converters.Add(new StringEnumConverter());
        }

        public void UploadByteArrayAsBlockBlob(byte[] blobData, string blobName)
        {
            // Checked before any network work so an unconfigured proxy fails at once; unlike
            // GetBlobExists, this path also traces the message before throwing.
            if (String.IsNullOrEmpty(_velbebexBaseUrl))
            {
                Tracer.WriteLine(TraceLevel.Info, "A url for the battery upload service has not been found.", true);
                throw new VelbebexAzureProxyAccessException("A url for the battery upload service has not been found.");
            }

            using (var httpClient = new HttpClient())
            {
                httpClient.BaseAddress = new Uri(_velbebexBaseUrl);
                using (var content = new MultipartFormDataContent())
                {
                    using (var byteStream = new System.IO.MemoryStream(blobData))
                    {
                        // 1048576 is the buffer size in bytes that StreamContent uses while
                        // copying the memory stream into the request.
                        using (var streamContent = new StreamContent(byteStream, 1048576))
                        {
                            streamContent.Headers.ContentType = MediaTypeHeaderValue.Parse("application/octet-stream");
                            // blobName serves both as the form field name and as the file name in
                            // this part's content disposition.
                            content.Add(streamContent, blobName, blobName);
                            
                            // The absolute URL is built from the base URL, so the BaseAddress set
                            // above does not change it; blobName is appended exactly as given.
                            var url = _velbebexBaseUrl + "/batterytest/blobs/" + blobName;

                            // Result blocks the calling thread until the request finishes.
                            // Transport failures arrive wrapped in an AggregateException, not as
                            // VelbebexAzureProxyAccessException.
                            var result = httpClient.PostAsync(url, content).Result;
                            if (!result.IsSuccessStatusCode)
                            {
                                throw new VelbebexAzureProxyAccessException("Uploading blob to server failed.");    
                            }
                        }
                    }
                }
            }
        }

        public bool GetBlobExists(string blobName)
        {
            if (String.IsNullOrEmpty(_velbebexBaseUrl))
            {
                throw new VelbebexAzureProxyAccessException("A url for the battery upload service has not been found.");
            }

            using (var httpClient = new HttpClient())
            {
                httpClient.BaseAddress = new Uri(_velbebexBaseUrl);

                httpClient.DefaultRequestHeaders.Accept.Clear();
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                // blobName is appended to the query string exactly as given.
                var url = _velbebexBaseUrl + "/batterytest/blobexists?filename=" + blobName;

                var response = httpClient.GetAsync(url).Result;

                // A non-success status throws below rather than returning false, so false only
                // ever comes from a successful reply whose body says the blob is absent.
                if (response.IsSuccessStatusCode)
                {
                    var blobExistsResponse = JsonConvert.DeserializeObject<BlobExistsResponse>(response.Content.ReadAsStringAsync().Result);
                    return blobExistsResponse.BlobExists;
                }
                else
                {
                    throw new VelbebexAzureProxyAccessException("Querying server failed.");
                }
            }
        }
    }

    /// <summary>
    /// The protected constructor lets this exception be rebuilt from serialized data, which the
    /// Serializable attribute expects.
    /// </summary>
    [Serializable]
    public class VelbebexAzureProxyAccessException : Exception
    {
        public VelbebexAzureProxyAccessException() { }

        public VelbebexAzureProxyAccessException(string message)
            : base(message) { }

        public VelbebexAzureProxyAccessException(string message, Exception inner)
            : base(message, inner) { }

        protected VelbebexAzureProxyAccessException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context) { }
    }
}
