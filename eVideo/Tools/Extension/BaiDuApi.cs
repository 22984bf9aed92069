/*
 * Calls a remote translation endpoint that detects the source language and translates into
 * Chinese. Translate needs the static API_ID and API_KEY set beforehand. It signs the request and
 * posts it as a form through the shared NetWebHelper.HttpClient, blocking until the reply arrives.
 * The JSON reply is read into TranslateResult and TranslateItem. An empty reply, an error code or
 * a reply without translated segments all become exceptions.
 */
using eVideo.Tools.Helper;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;

namespace eVideo.Tools.Extension
{
    /// <summary>
    /// 百度开放接口
    /// </summary>
    public static class BaiDuApi
    {
        /// <summary>
        /// 百度通用翻译接口（自动识别源语言，译为中文）
        /// </summary>
        public static class TranslateApi
        {
            private const string ApiUrl = "https://fanyi-api.baidu.com/api/trans/vip/translate";

            /// <summary>
            /// APP ID
            /// </summary>
            public static string API_ID { get; set; }

            /// <summary>
            /// 密钥
            /// </summary>
            public static string API_KEY { get; set; }

            /// <summary>
            /// 翻译为中文
            /// </summary>
            /// <param name="text">原文</param>
            /// <returns>翻译结果，译文在 trans_result[i].dst</returns>
            /// <exception cref="Exception">未设置密钥或接口返回错误</exception>
            public static TranslateResult Translate(string text)
            {
                // Checked before anything is sent. Whitespace-only values count as unset.
                if (string.IsNullOrWhiteSpace(API_ID) || string.IsNullOrWhiteSpace(API_KEY))
                {
                    throw new InvalidOperationException("请先在设置中填写百度翻译的 APP ID 和密钥");
                }
                // salt is a random decimal number of six to ten digits. It is sent as a field and
                // also mixed into the signature, so the sign differs between requests for the same
                // text.
                string salt = Random.Shared.Next(100000, int.MaxValue).ToString();
                // sign is the lowercase hex MD5 of appid, text, salt and key joined in that order
                // and encoded as UTF-8. The key only enters the hash and is never sent as a field.
                string sign = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(API_ID + text + salt + API_KEY))).ToLowerInvariant();
                using var content = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    ["q"] = text,
                    ["from"] = "auto",
                    ["to"] = "zh",
                    ["appid"] = API_ID,
                    ["salt"] = salt,
                    ["sign"] = sign,
                });
                // The HTTP status is not inspected here. Success or failure is judged only from
                // the JSON body below.
                using var response = NetWebHelper.HttpClient.PostAsync(ApiUrl, content).GetAwaiter().GetResult();
                var json = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                var result = JsonConvert.DeserializeObject<TranslateResult>(json);
                if (result == null)
                {
                    throw new Exception("百度翻译未返回结果");
                }
                // A missing error_code or "52000" is treated as success. Any other code is raised
                // together with the reply's error_msg.
                if (!string.IsNullOrEmpty(result.error_code) && result.error_code != "52000")
                {
                    throw new Exception($"百度翻译错误 {result.error_code}：{result.error_msg}");
                }
                // A success code without segments is still an error, so a returned result always
                // has at least one trans_result item.
                if (result.trans_result == null || result.trans_result.Count == 0)
                {
                    throw new Exception("百度翻译未返回译文");
                }
                return result;
            }
        }

        /// <summary>
        /// 翻译接口返回的结果
        /// </summary>
        public class TranslateResult
        {
            /// <summary>
            /// 源语言
            /// </summary>
            public string from { get; set; }

            /// <summary>
            /// 目标语言
            /// </summary>
            public string to { get; set; }

            /// <summary>
            /// 翻译结果（每段一项）
            /// </summary>
            public List<TranslateItem> trans_result { get; set; }

            /// <summary>
            /// 错误码（成功时为空或 52000）
            /// </summary>
            public string error_code { get; set; }

            /// <summary>
            /// 错误信息
            /// </summary>
            public string error_msg { get; set; }
        }

        /// <summary>
        /// 一段翻译
        /// </summary>
        public class TranslateItem
        {
            /// <summary>
            /// 原文
            /// </summary>
            public string src { get; set; }

            /// <summary>
            /// 译文
            /// </summary>
            public string dst { get; set; }
        }
    }
}
