/*
 * Turns an "H:m" time string into the next future occurrence of that time, or DateTime.MinValue
 * when it does not parse.
 */
using RalleTo.DateTime.Utils;
using System;

namespace RalleTo.DateTime.Utils
{
    /// <summary>
    /// 時刻解析ユーティリティ.
    /// </summary>
    public static class TimeParserUtil
    {
        /// <summary>
        /// 時刻文字列から日付を生成して返す.
        /// </summary>
        /// <param name="src">時刻の文字列</param>
        /// <returns>成功時DateTime、失敗時はDateTime.MinValue</returns>
        public static System.DateTime Parse(string src)
        {
            if (!System.DateTime.TryParseExact(src, "H:m", null, System.Globalization.DateTimeStyles.None, out System.DateTime result))
            {
                return System.DateTime.MinValue;
            }
            if (System.DateTime.Now < result)
            {
                return result;
            }

            // A time already reached today moves to tomorrow: "8:00" read at 9:00 yields 8:00 the
            // next day.
            return result.AddDays(1);
        }
    }
}
