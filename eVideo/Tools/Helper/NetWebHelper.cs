/*
 * Holds the program's one shared HTTP client and adds file downloads to it. Each DownloadFile
 * overload decides where the file goes and passes SaveTo a callback that returns the path. SaveTo
 * sends a GET that returns once headers arrive and calls the callback only on a success status. It
 * then streams the body to disk and deletes a partial file before rethrowing. The overloads turn
 * any exception into false with an empty filePath.
 */
using eVideo.Data;
using ScraperLib.RestHttpClient;
using System;
using System.IO;
using System.Net.Http;

namespace eVideo.Tools.Helper
{
    /// <summary>
    /// 程序共用的网络请求（下载文件、获取网页文本）
    /// </summary>
    public static class NetWebHelper
    {
        /// <summary>
        /// 共用的 HTTP 客户端，可经 CancellationTokenSource 统一取消
        /// </summary>
        public static NetWebHttpClient HttpClient { get; } = new NetWebHttpClient();
    }

    /// <summary>
    /// 在刮削器的 HTTP 客户端上加上文件下载
    /// </summary>
    public class NetWebHttpClient : MyHttpClient
    {
        /// <summary>
        /// 下载文件到临时目录
        /// </summary>
        /// <param name="url">下载地址</param>
        /// <param name="filePath">保存的文件路径</param>
        /// <returns>成功返回true</returns>
        public bool DownloadFile(string url, out string filePath)
        {
            // The out parameter must be assigned on every path, including the one through the
            // catch.
            filePath = "";
            try
            {
                var ext = Path.GetExtension(new Uri(url).AbsolutePath).TrimStart('.');
                var path = AppPathInfo.GetTempCustomExtFilePath(string.IsNullOrWhiteSpace(ext) ? "emp" : ext);
                if (SaveTo(url, _ => path))
                {
                    filePath = path;
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// 下载文件到指定目录，文件名取自服务器给出的名称或下载地址
        /// </summary>
        /// <param name="url">下载地址</param>
        /// <param name="folder">保存目录</param>
        /// <param name="filePath">保存的文件路径</param>
        /// <returns>成功返回true</returns>
        public bool DownloadFile(string url, string folder, out string filePath)
        {
            filePath = "";
            string path = "";
            try
            {
                Directory.CreateDirectory(folder);
                // The callback runs inside SaveTo after the status check, so the name can use the
                // response headers. The lambda also stores the path in the local for filePath.
                if (SaveTo(url, response => path = Path.Combine(folder, GetFileName(response))))
                {
                    filePath = path;
                    return true;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// 请求地址，成功时把内容写入 getPath 给出的文件
        /// </summary>
        private bool SaveTo(string url, Func<HttpResponseMessage, string> getPath)
        {
            // The base client's token covers both the request and the body copy, so cancelling it
            // aborts either.
            var token = CancellationTokenSource.Token;
            using var request = new HttpRequestMessage(HttpMethod.Get, url);
            // ResponseHeadersRead returns before the body is read, so the body is streamed to disk
            // rather than buffered whole in memory.
            using var response = SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token).GetAwaiter().GetResult();
            if (!response.IsSuccessStatusCode)
            {
                return false;
            }
            var path = getPath(response);
            try
            {
                using (var source = response.Content.ReadAsStream(token))
                using (var target = File.Create(path))
                {
                    source.CopyTo(target);
                }
                return true;
            }
            catch (Exception)
            {
                // Removes the incomplete file, then rethrows so the public overloads return false.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                throw;
            }
        }

        /// <summary>
        /// 文件名：先取 Content-Disposition，再取最终地址的文件名
        /// </summary>
        private static string GetFileName(HttpResponseMessage response)
        {
            var disposition = response.Content.Headers.ContentDisposition;
            // FileNameStar, the encoded form that can carry non-ASCII names, is preferred over
            // plain FileName.
            var name = disposition?.FileNameStar ?? disposition?.FileName;
            if (string.IsNullOrWhiteSpace(name))
            {
                // Falls back to the last segment of the request's URI path, unescaped so
                // percent-escapes become characters.
                var uri = response.RequestMessage?.RequestUri;
                name = uri == null ? "" : Uri.UnescapeDataString(Path.GetFileName(uri.AbsolutePath));
            }
            // Path.GetFileName drops any directory part in the name, so "../x.bin" becomes "x.bin"
            // and the file lands directly in folder. Invalid characters become '_', and a blank
            // result becomes a random GUID name.
            name = Path.GetFileName(name.Trim().Trim('"'));
            foreach (var c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            return string.IsNullOrWhiteSpace(name) ? Guid.NewGuid().ToString("N") : name;
        }
    }
}
