using System.Net;
using System.Net.Http.Headers;
using System.Text;
using ScraperLib;
using ScraperLib.Model.Enums;
using ScraperLib.RestHttpClient;

namespace eVideo.Tests.ScraperLibTests;

/// <summary>代替网站的消息处理器：按地址答以测试写好的文本，并记下每个请求</summary>
internal sealed class FakeSite(Func<string, string> answer) : HttpMessageHandler
{
    public record Seen(HttpMethod Method, string Url, HttpRequestHeaders Headers, string Body);

    public List<Seen> Requests { get; } = [];

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // The url includes its query string, so tests compare whole addresses.
        var url = request.RequestUri!.ToString();
        // The body is read at send time; requests without content record null.
        Requests.Add(new Seen(request.Method, url, request.Headers, request.Content?.ReadAsStringAsync(cancellationToken).Result));
        // Every url answers 200 with JSON, and an answer that throws makes the send fail instead.
        return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK)
        {
            Content = new StringContent(answer(url), Encoding.UTF8, "application/json"),
        });
    }

    /// <summary>经此“网站”工作的 ScraperClient，已选好服务提供者</summary>
    public static ScraperClient Client(ScraperMediaType type, ScraperServerProvider provider, FakeSite site)
        => new(type, new MyHttpClient(site)) { ScraperServerProvider = provider };
}
