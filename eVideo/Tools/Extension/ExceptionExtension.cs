/*
 * Flattens an exception and its InnerException chain into one string of every non-empty message; a
 * null exception gives an empty string.
 */
using System;

namespace eVideo.Tools.Extension
{
    internal static class ExceptionExtension
    {
        /// <summary>
        /// 显示包含所有的异常信息
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        public static string GetAllMessages(this Exception ex)
        {

            var tmp = "";
            while (ex != null)
            {
                if (!string.IsNullOrEmpty(ex.Message))
                {
                    // Each message gets a newline on both sides, so the result starts with a
                    // newline and a blank line separates adjacent messages.
                    tmp += Environment.NewLine + ex.Message + Environment.NewLine;
                }
                ex = ex.InnerException;
            }
            return tmp;
        }
    }

}
