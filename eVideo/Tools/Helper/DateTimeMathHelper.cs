/*
 * Works out the Western zodiac sign, by its Chinese name, for a birth month and day.
 * GetConstellation encodes the date as month plus day/100 and finds the half-open interval in a
 * table of sign start dates that contains it. It then reads the name from the Description
 * attribute of the matching Constellation member.
 */
using System.ComponentModel;
using System.Reflection;

namespace eVideo.Tools.Helper
{

    internal class DateTimeMathHelper
    {
        /// <summary>
        /// 获取星座信息
        /// </summary>
        /// <param name="birthMonth">月</param>
        /// <param name="birthDay">日</param>
        /// <returns></returns>
        public static string GetConstellation(int birthMonth, int birthDay)
        {
            // January days before the 20th are shifted to 13.xx so they fall in the last interval
            // after 12.22, which wraps Capricornus across the year end. Example: 10 January gives
            // 13.10, while 25 March gives 3.25.
            float test = (birthMonth == 1 && birthDay < 20) ? (13 + (float)birthDay / 100) : (birthMonth + (float)birthDay / 100);
            // Each entry is the start date of a sign as month.day: entry j starts sign j+1 and
            // entry j+1 ends it. The value 13.20 closes the wrapped Capricornus range.
            float[] buff = new float[13] { 1.2f, 2.2f, 3.21f, 4.21f, 5.21f, 6.22f, 7.23f, 8.23f, 9.23f, 10.23f, 11.21f, 12.22f, 13.20f };
            Constellation[] list = new Constellation[12];
            for (int i = 0; i < list.Length; i++)
            {
                list[i] = (Constellation)(i + 1);
            }
            for (int j = 0; j < buff.Length - 1; j++)
            {
                float tmplow = buff[j];
                float tmphight = buff[j + 1];
                if (test >= tmplow && test < tmphight)
                {
                    // Looks up the enum field by name and takes its first Description attribute.
                    // Example: 3.25 lies in [3.21, 4.21), so j = 2 and the sign is Aries, giving
                    // 白羊座.
                    DescriptionAttribute? attribute = (DescriptionAttribute?)list[j].GetType().GetField(list[j].ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false)[0];
                    return attribute?.Description;
                }
            }
            // Reached when the encoded value lies outside 1.2 to 13.20, e.g. month 0 or month 14.
            return "未知";
        }



        /// <summary>
        /// 星座
        /// </summary>
        public enum Constellation
        {
            /// <summary>
            /// 水瓶座
            /// </summary>
            [Description("水瓶座")]
            Aquarius = 1,
            /// <summary>
            /// 双鱼
            /// </summary>
            [Description("双鱼座")]
            Pisces = 2,
            /// <summary>
            /// 白羊
            /// </summary>
            [Description("白羊座")]
            Aries = 3,
            /// <summary>
            /// 金牛座
            /// </summary>
            [Description("金牛座")]
            Taurus = 4,
            /// <summary>
            /// 双子
            /// </summary>
            [Description("双子座")]
            Gemini = 5,
            /// <summary>
            /// 巨蟹
            /// </summary>
            [Description("巨蟹座")]
            Cancer = 6,
            /// <summary>
            /// 狮子
            /// </summary>
            [Description("狮子座")]
            Leo = 7,
            /// <summary>
            /// 处女座
            /// </summary>
            [Description("处女座")]
            Virgo = 8,
            /// <summary>
            /// 天秤座
            /// </summary>
            [Description("天秤座")]
            Libra = 9,
            /// <summary>
            /// 天蝎座
            /// </summary>
            [Description("天蝎座")]
            Acrab = 10,
            /// <summary>
            /// 射手座
            /// </summary>
            [Description("射手座")]
            Sagittarius = 11,
            /// <summary>
            /// 摩羯座
            /// </summary>
            [Description("摩羯座")]
            Capricornus = 12,
            /// <summary>
            /// 未知
            /// </summary>
            [Description("未知")]
            UnKnown = 13,
        }
    }
}
