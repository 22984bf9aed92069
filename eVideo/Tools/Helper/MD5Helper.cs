using System.Security.Cryptography;
using System.Text;

namespace eVideo.Tools.Helper
{
    internal class MD5Helper
    {
        /// <summary>
        /// MD5 加密
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string Md5(string value)
        {
            string cl = value;
            string pwd = "";

            MD5 md5 = MD5.Create();//实例化一个md5对像
            //加密后是一个字节类型的数组，这里要注意编码UTF8/Unicode等的选择　
            byte[] s = md5.ComputeHash(Encoding.Unicode.GetBytes(cl));
            for (int i = 0; i < s.Length; i++)
            {
                // 将得到的字符串使用十六进制类型格式。格式后的字符是小写的字母，如果使用大写（X）则格式后的字符是大写字符 
                pwd = pwd + s[i].ToString("x");

            }

            return pwd;
        }

        /// <summary>
        /// 获取某个输入字符串的hash字符串
        /// </summary>
        /// <param name="md5Hash">The MD5 Hash object.</param>
        /// <param name="input">The input.</param>
        /// <returns>Hash of the in put stream.</returns>
        private static string GetMd5Hash(MD5 md5Hash, string input)
        {
            // Convert the input string to a byte array and compute the hash.
            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new();

            // Loop through each byte of the hashed data
            // and format each one as a hexadecimal string.
            foreach (var byt in data)
            {
                sBuilder.Append(byt.ToString("x2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }

        /// <summary>
        /// 验证字符串的HASH值
        /// </summary>
        /// <param name="md5Hash">The MD5 Hash object.</param>
        /// <param name="input">The input.</param>
        /// <param name="hash">The given MD5 hash string.</param>
        /// <returns>True if match.</returns>
        private static bool VerifyMd5Hash(MD5 md5Hash, string input, string hash)
        {
            // Hash the input.
            string hashOfInput = GetMd5Hash(md5Hash, input);

            // Create a StringComparer an compare the hashes.
            var comparer = StringComparer.OrdinalIgnoreCase;

            // The comparison ignores case, so uppercase hex from another source still matches.
            return comparer.Compare(hashOfInput, hash) == 0;
        }
    }
}
