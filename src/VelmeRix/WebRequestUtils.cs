using System.Net.Http.Headers;
using System.Text;

namespace VelmeRix;

/// <summary>The synchronous HTTP helpers that scripts get as httpGet, httpPost and httpPostJson.</summary>
public static class WebRequestUtils
{
    private static readonly HttpClient _client = new();

    static WebRequestUtils()
    {
        // Lets scripts name the code pages Chinese sites use, such as "gbk".
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
    }

    /// <summary>
    /// Returns the body of url decoded with the encoding named.
    /// </summary>
    public static string Get(string url, string encoding)
    {
        using var request = new HttpRequestMessage(HttpMethod.Get, url);
        return Send(request, encoding);
    }

    /// <summary>
    /// Posts data, encoded with the encoding named, as a form unless a "contenttype" header names
    /// another type; the other headers go with the request. Returns the body decoded the same way.
    /// </summary>
    public static string Post(string url, string data, string encoding, Dictionary<string, string>? headers = null)
    {
        var enc = Encoding.GetEncoding(encoding);
        using var request = new HttpRequestMessage(HttpMethod.Post, url);
        request.Content = new ByteArrayContent(enc.GetBytes(data ?? string.Empty));
        var contentType = "application/x-www-form-urlencoded";
        if (headers != null)
        {
            foreach (var header in headers)
            {
                if (header.Key.Equals("contenttype", StringComparison.OrdinalIgnoreCase) || header.Key.Equals("content-type", StringComparison.OrdinalIgnoreCase))
                {
                    contentType = header.Value;
                }
                else
                {
                    request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
        }
        request.Content.Headers.ContentType = new MediaTypeHeaderValue(contentType) { CharSet = enc.WebName };
        return Send(request, encoding);
    }

    private static string Send(HttpRequestMessage request, string encoding)
    {
        using var response = _client.Send(request);
        using var stream = response.Content.ReadAsStream();
        using var reader = new StreamReader(stream, Encoding.GetEncoding(encoding));
        return reader.ReadToEnd();
    }
}
