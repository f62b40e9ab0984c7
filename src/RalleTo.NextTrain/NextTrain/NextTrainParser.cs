/*
 * Turns a text timetable into a TblData. Input is split into lines, which are trimmed and stripped
 * of blanks and ';' comments. Note lines ('a:text') are collected first. The lines are then cut
 * into blocks at each '[...]' weekday header, and the lines before the first header form the ALL
 * block. Each block is parsed into one TimeTable holding its title ('#'), station arrival offsets
 * ('$') and hour lines ('H:mm ...'). That table is registered under every weekday its header
 * names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using clUtils.log;

namespace RalleTo.NextTrain.NextTrain
{
	public class NextTrainParser
	{
		public ILogger Logger { get; set; }
		
		public TblData Parse(string source)
		{
			// Splitting on CR and LF separately leaves an empty entry between each CR LF pair;
			// IgnoreComments drops them.
			return Parse(source.Split(new char[] { '\r', '\n' }));
		}

		public TblData Parse(string[] source)
		{
			var data = new TblData();
			var src = IgnoreComments(source);

			var notes = FindNotes(src);
			foreach (char ch in notes.Keys)
			{
				data.Notes.Add(ch, notes[ch]);
			}

			var tblblocks = FindTimeTableBlocks(src);
			foreach (var tblblk in tblblocks)
			{
				var timeTable = ParseTimeTable(tblblk.lines, data);
				foreach (var wday in tblblk.Weekdays)
				{
					// A weekday named by two headers, or ALL named in a header, makes
					// Dictionary.Add throw ArgumentException, because the leading ALL block is
					// always registered.
					data.TimeTables.Add(wday, timeTable);
				}
			}
			// Once all seven days and holidays have their own table, the implicit ALL block is
			// dropped and only its arrival offsets are kept.
			if (CheckContainsAllWeekday(data.TimeTables))
			{
				data.ArrivalTimeList.AddRange(data.TimeTables[Weekday.ALL].ArrivalTimeList);
				data.TimeTables.Remove(Weekday.ALL);
			}
			return data;
		}
		private string[] IgnoreComments(string[] source)
		{
			return source.Where(s => 0 < s.Trim().Length && s.Trim()[0] != ';').Select(s => s.Trim()).ToArray();
		}
		private Dictionary<char, string> FindNotes(string[] source)
		{
			var result = new Dictionary<char, string>();
			// A note needs an ASCII letter, a colon and at least one character of text, so
			// "a:Rapid" maps 'a'. A repeated letter makes Add throw. These lines also stay in the
			// timetable blocks, where ParseTimeTable passes over them because the letter before
			// the colon is not a number.
			foreach (var line in source.Where(s => 2 < s.Length && s[1] == ':').Where(s => 'a' <= s[0] && s[0] <= 'z' || 'A' <= s[0] && s[0] <= 'Z'))
			{
				result.Add(line[0], line.Substring(2));
			}
			return result;
		}

		private List<TimeTableBlock> FindTimeTableBlocks(string[] source)
		{
			var result = new List<TimeTableBlock>();
			// The leading block is added even when empty, so TimeTables always receives an ALL
			// entry.
			TimeTableBlock block = new TimeTableBlock { Weekdays = new List<Weekday>() { Weekday.ALL }, lines = new List<string>() };
			foreach (var line in source)
			{
				// line[0] exists because IgnoreComments removed empty lines.
				if (line[0] == '[')
				{
					result.Add(block);
					block = new TimeTableBlock { Weekdays = ParseWeekdayLabels(line), lines = new List<string>() };
				}
				else
				{
					block.lines.Add(line);
				}
			}
			result.Add(block);
			return result;
		}

		private List<Weekday> ParseWeekdayLabels(string source)
		{
			var result = new List<Weekday>();
			// Example: "[MON][TUE]" splits into "", "MON]" and "TUE]", and the text before each
			// ']' is parsed as a Weekday name. Unrecognised labels are dropped. A header with none
			// leaves a block whose table is parsed but stored under no day.
			var parts = source.Split(new char[] { '[' });
			foreach (var p in parts)
			{
				Weekday wd;
				if (0 < p.IndexOf(']') && Enum.TryParse(p.Substring(0, p.IndexOf(']')), out wd))
				{
					result.Add(wd);
				}
			}
			return result;
		}

		private TimeTable ParseTimeTable(List<string> source, TblData parent)
		{
			// 実はそんな複雑に補正しなくてもよい。
			// テンプレファイルでちゃんと時が規則的に並んでいるため
			// # 今は日付またいでも一覧を保持しないので補正不要
			// # これから始発終電を考慮するとき必要になる。
			var tbl = new TimeTable { Parent = parent };
			
			// Only the first hour seen is remembered, and any later hour below it is taken as past
			// midnight: with 5 first, "0:10" becomes hour 24 and lands on day two.
			int prevHour = 0;
			foreach (var line in source)
			{
				if (line[0] == '#')
				{
					tbl.Title = line.Substring(1);
				}
				if (line[0] == '$')
				{
					var at = ParseArrivalTime(line);
					if (at != null)
						tbl.ArrivalTimeList.Add(at);
				}

				// 時刻表ファイルのキモ
				// "801:00 06 29 56 "
				// 時刻_分刻み (列車種別)
				int hourmark_pos = line.IndexOf(':');
				int hourmark = 0;
				// Title and '$' lines also reach this point, but their text before ':' is not a
				// number, so they are not read as hours. A repeated hour appends to the existing
				// bucket.
				if (0 < hourmark_pos && int.TryParse(line.Substring(0, hourmark_pos), out hourmark))
				{
					if (prevHour == 0) { prevHour = hourmark; }
					else if  (hourmark < prevHour) { hourmark += 24; }
					var sl = ParseHour(hourmark, line.Substring(hourmark_pos + 1), tbl);
					if (!tbl.Hour.ContainsKey(hourmark))
					{
						tbl.Hour.Add(hourmark, sl);
					}
					else
					{
						tbl.Hour[hourmark].AddRange(sl);
					}
				}
			}
			return tbl;
		}
		private List<Departure> ParseHour(int hour, string hourLine, TimeTable parent)
		{
			var result = new List<Departure>();

			// スペース区切り
			var parts = hourLine.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (var p in parts)
			{
				result.Add(new Departure
				{
					Parent = parent,
					DepartureTime = new DateTime(1, 1, 24 <= hour ? 2 : 1, hour % 24, ParseMinute(p), 0),
					Notes = ParseNotes(p),
				});
			}
			return result;
		}

		/// <summary>
		/// Marks are the characters before the first digit: "ab12" gives {a, b}.
		/// </summary>
		private HashSet<char> ParseNotes(string value)
		{
			var result = new HashSet<char>();
			foreach (var ch in value.ToCharArray())
			{
				if ('0' <= ch && ch <= '9')
				{
					return result;
				}
				result.Add(ch);
			}
			return result;
		}

		/// <summary>
		/// Collects every digit in the token wherever it sits, so "ab12" gives 12.
		/// </summary>
		private int ParseMinute(string value)
		{
			var result = 0;
			foreach (var ch in value.ToCharArray())
			{
				if ('0' <= ch && '9' >= ch)
				{
					result = result * 10 + (ch - '0');
				}
			}
			return result;

		}

		public struct TimeTableBlock { public List<Weekday> Weekdays; public List<string> lines; };

		// 駅到着時刻
		private ArrivalTime ParseArrivalTime(string src)
		{
			// Text after a second colon is ignored; a '$' line with no colon yields null.
			var srcs = src.Substring(1).Split(new char[] { ':' });
			if (2 <= srcs.Length)
			{
				ArrivalTime at = new ArrivalTime
				{
					StationName = srcs[0].Trim(),
				};
				// Example: "$Station: 3 a5 b= =" stores 3 for all trains, 5 for 'a', -1 for 'b'
				// and -1 for unmarked. Splitting on single spaces can give empty tokens, which add
				// nothing.
				var aarival_parts = srcs[1].Trim().Split(new char[] { ' ' });
				foreach (var arriv in aarival_parts)
				{
					int aduration;
					// 1 2 3 とか
					if (int.TryParse(arriv, out aduration))
					{
						// A bare number applies to every train; of several bare numbers on the
						// same line the first is kept.
						at.Arrival.TryAdd(ArrivalTime.TRAIN_ALL, aduration);
					}
					// "==" を"="と表記するのか。よくわからないです。。。
					else if (arriv == "=")
					{
						at.Arrival.TryAdd(ArrivalTime.TRAIN_NOMARK, -1);
					}
					// 意味ない"-"は排除して
					// "-b" => {b,?} という処理なんだろうけどわかんないっす。
					else
					{
						var marks = new List<char>();
						foreach (var mark in arriv.ToCharArray())
						{
							if ('0' <= mark && mark <= '9' || '=' == mark) { break; }
							marks.Add(mark);
						}

						int dur = 0; //（おそらく）
						// A '=' right after the marks gives -1; otherwise the rest is read as a
						// number, which is left at 0 when it does not parse.
						if (marks.Count < arriv.Length && arriv[marks.Count] == '=') { dur = -1; }
						else { int.TryParse(arriv.Substring(marks.Count), out dur); }
						
						foreach (char mark in marks)
						{
							// '-' and '*' are not stored as marks, so "-b4" records only 'b'.
							if (mark == '-' || mark == '*') continue; // マークされている列車
							at.Arrival.TryAdd(mark, dur);
						}

					}
				}
				return at;
			}
			// 駅出発時刻表かもしれない
			return null;
		}
		private bool CheckContainsAllWeekday(Dictionary<Weekday, TimeTable> timetables)
		{
			// HOL is required as well; ALL is not checked.
			foreach (var wd in new Weekday[] { Weekday.SUN, Weekday.MON, Weekday.TUE, Weekday.WED, Weekday.THU, Weekday.FRI, Weekday.SAT, Weekday.HOL })
			{
				if (!timetables.ContainsKey(wd)) return false;
			}
			return true;
		}
	}
}
