/*
 * Extension methods on DateTime for the calendar display: finding a month's last day, formatting
 * with an optional custom format and culture, and matching a date against HolidayInfo rules.
 * FindHoliday treats Month 0 as every month. It matches a fixed day, the n-th occurrence of a
 * weekday, or a transferable holiday moved from Sunday to Monday, including a move that crosses
 * into a new month.
 */
using RalleTo.DateTime.VM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalleTo.DateTime.Utils
{
    /// <summary>
    /// Calendar系ユーティリティクラス.
    /// </summary>
    public static class CalendarUtil
    {
        /// <summary>
        /// 月の最終日を取得する.
        /// </summary>
        /// <param name="today">判定基準の日付</param>
        /// <returns>月の最終日</returns>
        public static int GetLastDayOfMonth(this System.DateTime today)
        {
            // December rolls over to January 1 of the next year, because month 13 would make the
            // constructor throw.
            var temp = (today.Month < 12)
                ? new System.DateTime(today.Year, today.Month + 1, 1)
                : new System.DateTime(today.Year + 1, 1, 1);
            // One day before the next month's first day is this month's last day. For February
            // 2024, March 1 minus one day gives 29.
            temp = temp.AddDays(-1);
            return temp.Day;
        }

        /// <summary>
        /// カスタムフォーマットで文字列化する.
        /// </summary>
        /// <param name="dt">対象の日付</param>
        /// <param name="customFormat">カスタムフォーマット</param>
        /// <param name="cultureName">書式化カルチャ</param>
        /// <param name="defaultFormat">デフォルトフォーマット</param>
        /// <returns>文字列化された日付</returns>
        public static string Format(this System.DateTime dt, string? customFormat, string? cultureName, string defaultFormat)
        {
            // A null, empty or whitespace-only custom format falls back to defaultFormat.
            var format = (!string.IsNullOrWhiteSpace(customFormat)) ? customFormat : defaultFormat;
            var culture = (cultureName != null) ? new System.Globalization.CultureInfo(cultureName) : System.Globalization.CultureInfo.CurrentCulture;
            return dt.ToString(format, culture);
        }

        /// <summary>
        /// 日付に設定されている休日を取得する.
        /// </summary>
        /// <param name="today">判定基準の日付</param>
        /// <param name="holidays">休日一覧</param>
        /// <returns>休日一覧</returns>
        public static HolidayInfo[] FindHoliday(this System.DateTime today, List<HolidayInfo> holidays)
        {
            // This is the occurrence of today's weekday within the month: days 1–7 give 1 and days
            // 8–14 give 2. For day 15, 14 / 7 + 1 = 3.
            var week = (today.Day - 1) / 7 + 1;

            var result = holidays
                .Where(h => h.Month == today.Month || h.Month == 0)
                .Where(h =>
                {
                    // A fixed Day matches unless the holiday is transferable and today is Sunday.
                    // A transferable holiday whose Day was yesterday matches on Monday. Otherwise
                    // the Week-th occurrence of Weekday matches. Day 0 and Week 0 never pass these
                    // tests.
                    return ((!(h.Transfer && (int)today.DayOfWeek == 0) && h.Day == today.Day)
                    || (today.DayOfWeek == DayOfWeek.Monday && h.Transfer && h.Day == (today.Day - 1))
                    || (h.Week == week && today.DayOfWeek == h.Weekday));
                })
                .ToList();
            if ((today.Day == 1) && (today.DayOfWeek == DayOfWeek.Monday))
            {
                // 月曜始まりの場合は前月の振替休日があるかもしれないので調べる
                var lastMonth = (1 < today.Month) ? today.Month - 1 : 12;
                // January 1 yields December 31 of the previous year, which fits lastMonth 12. This
                // value stands in for yesterday's Day, because today.Day - 1 is 0 here.
                var lastDay = new System.DateTime(today.Year, today.Month, 1).AddDays(-1).Day;
                var hol = holidays
                    .Where(h => h.Month == lastMonth || h.Month == 0)
                    .Where(h => h.Transfer && h.Day == lastDay)
                    .ToList();
                result.AddRange(hol);
            }
            return result.ToArray();
        }
    }
}
