// Stands in for WebDav.Client's WebDavClient and its responses: real WebDAV over the given HttpClient.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace WebDav
{
    public class WebDavResponse
    {
        public int StatusCode { get; set; }
        public string Description { get; set; }
        public bool IsSuccessful => StatusCode >= 200 && StatusCode <= 299;
    }

    public class WebDavStreamResponse : WebDavResponse
    {
        public Stream Stream { get; set; }
    }

    public class WebDavResource
    {
        public string Uri { get; set; }
        public string DisplayName { get; set; }
        public bool IsCollection { get; set; }
        public DateTime? LastModifiedDate { get; set; }
        public long? ContentLength { get; set; }
    }

    public class PropfindResponse : WebDavResponse
    {
        public IReadOnlyCollection<WebDavResource> Resources { get; set; }
    }

    public class WebDavClient
    {
        private static readonly XNamespace Dav = "DAV:";
        private readonly HttpClient _httpClient;

        public WebDavClient(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        // Lists the resource and, for a collection, its members (Depth: 1).
        public async Task<PropfindResponse> Propfind(string requestUri)
        {
            using var request = new HttpRequestMessage(new HttpMethod("PROPFIND"), requestUri)
            {
                Content = new StringContent("<?xml version=\"1.0\" encoding=\"utf-8\"?><D:propfind xmlns:D=\"DAV:\"><D:allprop/></D:propfind>", Encoding.UTF8, "application/xml")
            };
            request.Headers.Add("Depth", "1");
            using var response = await _httpClient.SendAsync(request).ConfigureAwait(false);
            var result = new PropfindResponse { StatusCode = (int)response.StatusCode, Description = response.ReasonPhrase, Resources = new List<WebDavResource>() };
            if (result.IsSuccessful)
            {
                var xml = XDocument.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                result.Resources = xml.Descendants(Dav + "response").Select(ParseResource).ToList();
            }
            return result;
        }

        public async Task<WebDavResponse> Mkcol(string requestUri)
        {
            using var request = new HttpRequestMessage(new HttpMethod("MKCOL"), requestUri);
            using var response = await _httpClient.SendAsync(request).ConfigureAwait(false);
            return new WebDavResponse { StatusCode = (int)response.StatusCode, Description = response.ReasonPhrase };
        }

        public async Task<WebDavResponse> PutFile(string requestUri, Stream stream)
        {
            using var request = new HttpRequestMessage(HttpMethod.Put, requestUri) { Content = new StreamContent(stream) };
            using var response = await _httpClient.SendAsync(request).ConfigureAwait(false);
            return new WebDavResponse { StatusCode = (int)response.StatusCode, Description = response.ReasonPhrase };
        }

        // The body stream stays open for the caller to read.
        public async Task<WebDavStreamResponse> GetRawFile(string requestUri)
        {
            var response = await _httpClient.GetAsync(requestUri, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false);
            return new WebDavStreamResponse
            {
                StatusCode = (int)response.StatusCode,
                Description = response.ReasonPhrase,
                Stream = await response.Content.ReadAsStreamAsync().ConfigureAwait(false)
            };
        }

        // Reads one <D:response>: its href and the properties of its 2xx propstat.
        private static WebDavResource ParseResource(XElement response)
        {
            var props = response.Elements(Dav + "propstat")
                .Where(propstat => ((string)propstat.Element(Dav + "status") ?? "").Contains(" 2"))
                .SelectMany(propstat => propstat.Elements(Dav + "prop").Elements())
                .ToList();
            string Prop(string name) => (string)props.FirstOrDefault(p => p.Name == Dav + name);
            var resource = new WebDavResource
            {
                Uri = (string)response.Element(Dav + "href"),
                DisplayName = Prop("displayname"),
                IsCollection = props.Any(p => p.Name == Dav + "resourcetype" && p.Element(Dav + "collection") != null)
            };
            if (DateTime.TryParse(Prop("getlastmodified"), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var lastModified))
            {
                resource.LastModifiedDate = lastModified;
            }
            if (long.TryParse(Prop("getcontentlength"), out var contentLength))
            {
                resource.ContentLength = contentLength;
            }
            return resource;
        }
    }
}
