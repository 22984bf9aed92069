/*
 * Detects text encodings with UtfUnknown's CharsetDetector and reads files in their detected
 * encoding. UTF-8 is the fallback whenever input is missing or detection fails or throws.
 * RegisterEncodingProvider adds code-page encodings such as Windows-1252 or GBK, which .NET Core
 * lacks by default, and needs to run before any of them are used.
 */
using System.Text;
using UtfUnknown;

namespace eVideo.Tools.Helper
{
    internal class EncodingHelper
    {
        /// <summary>
        /// 注册编码对象
        /// </summary>
        public static void RegisterEncodingProvider()
        {
            //处理编码错误问题
            //https://stackoverflow.com/questions/50858209/system-notsupportedexception-no-data-is-available-for-encoding-1252
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        }

        /// <summary>
        /// 自动获取文件编码
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static Encoding GetEncoding(string filePath)
        {
            // A null path or missing file returns UTF-8 without running the detector; the byte
            // overload below treats null or empty arrays the same way.
            if (filePath == null || !File.Exists(filePath))
            {
                return Encoding.UTF8;
            }
            try
            {
                return CharsetDetector.DetectFromFile(filePath)?.Detected?.Encoding ?? Encoding.UTF8;
            }
            catch
            {
            }
            return Encoding.UTF8;
        }

        /// <summary>
        /// 自动获取指定Byte的编码
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static Encoding GetEncoding(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return Encoding.UTF8;
            }
            try
            {
                return CharsetDetector.DetectFromBytes(bytes)?.Detected?.Encoding ?? Encoding.UTF8;
            }
            catch
            {
            }
            return Encoding.UTF8;
        }
        /// <summary>
        /// 按原编码读取文件的内容
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public static bool ReadFileAllTextByOgrinalEncoding(string filePath, out string content)
        {
            // content stays "" and false is returned when the file cannot be read. A file that
            // exists is still read, as UTF-8, even if detection failed.
            content = "";
            try
            {
                var encoding = GetEncoding(filePath);
                content = File.ReadAllText(filePath, encoding);
                return true;
            }
            catch
            {
            }
            return false;
        }
    }
}
