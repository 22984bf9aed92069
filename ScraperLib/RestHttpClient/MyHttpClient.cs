using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ScraperLib.RestHttpClient
{
    /// <summary>
    /// 刮削器共用的 HTTP 客户端：同步取文本、JSON、HTML，带上当前刮削器的请求头，可统一取消
    /// </summary>
    public class MyHttpClient : HttpClient
    {
        private CancellationTokenSource _cancellationTokenSource = new();
        private Dictionary<string, string> _requestHeaders;
        private readonly object _locker = new();

        /// <summary>
        /// 经 <see cref="Configuration.WebProxy"/>（为 null 时经系统代理设置）访问网络
        /// </summary>
        public MyHttpClient() : this(new HttpClientHandler
        {
            Proxy = Configuration.WebProxy,
            AutomaticDecompression = DecompressionMethods.All,
        })
        {
        }

        /// <summary>
        /// 经指定的消息处理器收发
        /// </summary>
        public MyHttpClient(HttpMessageHandler handler, bool disposeHandler = true) : base(handler, disposeHandler)
        {
            Timeout = TimeSpan.FromSeconds(30);
        }

        /// <summary>
        /// 取消当前所有请求；取消后下次读取时换成新的
        /// </summary>
        public CancellationTokenSource CancellationTokenSource
        {
            get
            {
                lock (_locker)
                {
                    if (_cancellationTokenSource.IsCancellationRequested)
                    {
                        _cancellationTokenSource.Dispose();
                        _cancellationTokenSource = new CancellationTokenSource();
                    }
                    return _cancellationTokenSource;
                }
            }
        }

        /// <summary>
        /// 此后请求所带的请求头（由刮削器设置，null 为不带）
        /// </summary>
        public void SetRequestHeaders(Dictionary<string, string> headers)
        {
            _requestHeaders = headers;
        }

        public override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            ApplyHeaders(request);
            if (!cancellationToken.CanBeCanceled)
            {
                cancellationToken = CancellationTokenSource.Token;
            }
            return base.SendAsync(request, cancellationToken);
        }

        private void ApplyHeaders(HttpRequestMessage request)
        {
            var headers = _requestHeaders;
            if (headers == null)
            {
                return;
            }
            foreach (var (name, value) in headers)
            {
                if (string.IsNullOrEmpty(name) || value == null)
                {
                    continue;
                }
                if (name.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                {
                    // 内容头只加在有内容的请求上，且不覆盖内容自己的
                    if (request.Content != null && !request.Content.Headers.Contains(name))
                    {
                        request.Content.Headers.TryAddWithoutValidation(name, value);
                    }
                    continue;
                }
                request.Headers.Remove(name);
                request.Headers.TryAddWithoutValidation(name, value);
            }
        }

        /// <summary>
        /// GET 取回文本（不论状态码）
        /// </summary>
        public string GetString(string url)
        {
            using var request = new HttpRequestMessage(HttpMethod.Get, url);
            using var response = SendAsync(request, CancellationTokenSource.Token).GetAwaiter().GetResult();
            return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
        }

        /// <summary>
        /// GET 取回 JSON 并转成 <typeparamref name="T"/>
        /// </summary>
        public T? GetJson<T>(string url)
        {
            return JsonConvert.DeserializeObject<T>(GetString(url));
        }

        /// <summary>
        /// GET 取回 JSON 对象
        /// </summary>
        public JObject? GetJson(string url)
        {
            return JsonConvert.DeserializeObject<JObject>(GetString(url));
        }

        /// <summary>
        /// GET 取回 HTML 文档
        /// </summary>
        public HtmlAgilityPack.HtmlDocument? GetHtmlDocument(string url)
        {
            var html = GetString(url);
            if (html == null)
            {
                return null;
            }
            var document = new HtmlAgilityPack.HtmlDocument();
            document.LoadHtml(html);
            return document;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _cancellationTokenSource.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
