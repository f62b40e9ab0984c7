/*
 * Holds the parsed timetable model and answers next-train queries against it. TblData is the root:
 * it owns the note texts keyed by train mark, one TimeTable per weekday, and station arrival
 * offsets. Each TimeTable groups Departure objects by hour. Times after midnight are stored on day
 * two of year 1, so ordering by DepartureTime follows the timetable's day rather than the clock.
 * Departure and TimeTable keep Parent back-references, which note lookups walk up to reach
 * TblData.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using clUtils;
using clUtils.log;


using Timer = System.Timers.Timer;


using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using System.Windows.Controls;
using System.Text;

namespace RalleTo.NextTrain.NextTrain
{
	// パースしたあとデーター構造
	public enum Weekday
	{
		SUN,
		MON,
		TUE,
		WED,
		THU,
		FRI,
		SAT,
		HOL,
		ALL
	}

	public struct TblNote
	{
		public string Key { get; set; }
		public string Title { get; set; }
	}

	public class TblData
	{
		public Dictionary<char, string> Notes { get; private set; }
		public Dictionary<Weekday, TimeTable> TimeTables { get; private set; }
		public TimeTable GetTimeTable(Weekday wd)
		{
			// Days with no table of their own fall back to the ALL table. The parser removes ALL
			// only when every day, holidays included, has its own table.
			if (!TimeTables.ContainsKey(wd)) { return TimeTables[Weekday.ALL]; }
			return TimeTables[wd];
		}
		/// <summary>
		/// Builds a new list on each read, ordered by mark character, with each key turned into a
		/// one-character string.
		/// </summary>
		public List<TblNote> NotesList {
			get {

				List<TblNote> list = new List<TblNote>();
				foreach(char k in Notes.Keys.OrderBy(c => c))
				{
					list.Add(new TblNote() { Key = new string(k, 1), Title = Notes[k] });
				}
				return list;
			}
		}
		public List<ArrivalTime> ArrivalTimeList { get; private set; }
		
		public TblData()
		{
			Notes = new Dictionary<char, string>();
			TimeTables = new Dictionary<Weekday, TimeTable>();
			ArrivalTimeList = new List<ArrivalTime>();
		}
	}

	public class ArrivalTime
	{
		public static readonly char TRAIN_ALL = '*';
		public static readonly char TRAIN_NOMARK = '-';

		// 駅名
		public string StationName { get; set; }
		// 列車 => 到着時刻のリスト
		public Dictionary<char, int> Arrival { get; private set; }
		/// <summary>
		/// Looks up one mark and falls back to the all-trains entry; -1 means neither entry exists.
		/// </summary>
		public int Query(char trainType)
		{
			if (!Arrival.ContainsKey(trainType))
			{
				if(!Arrival.ContainsKey(TRAIN_ALL)) { return -1; }
				return Arrival[TRAIN_ALL];
			}
			return Arrival[trainType];
		}
		/// <summary>
		/// The first of the departure's marks found in the table wins, checked in the set's
		/// enumeration order; then the unmarked entry, then the all-trains entry, else -1. The
		/// parser stores -1 for a '=' token, so -1 can also come back from the unmarked path.
		/// </summary>
		public int Query(HashSet<char> trainTypes)
		{
			foreach(char ttype in trainTypes)
			{
				if (Arrival.ContainsKey(ttype)) return Arrival[ttype];
			}
			if (!Arrival.ContainsKey(TRAIN_NOMARK))
			{
				if (!Arrival.ContainsKey(TRAIN_ALL)) { return -1; }
				return Arrival[TRAIN_ALL];
			}
			return Arrival[TRAIN_NOMARK];

		}

		public ArrivalTime()
		{
			Arrival = new Dictionary<char, int>();
		}
	}


	public class TimeTable
	{
		public TblData Parent { get; set; }
		public string Title { get; set; }
		// 時 => 出発分 のリスト
		public Dictionary<int, List<Departure>> Hour { get; private set; }
		// 着信時刻
		public List<ArrivalTime> ArrivalTimeList { get; private set; }
		// 次の発車時刻を取得する
		public List<Departure> GetNextDepartures(DateTime currentTime, int itemCount)
		{
			var result = new List<Departure>();
			// 0時を跨いだ場合、時刻表示を"24"とすると、
			// 開始時刻が明解になる。
			// 23:58 *
			// 0:01 *　← 時刻表形式的に次の日なので
			// 24:01　となる
			var ts = new DateTime(1, 1, 1, currentTime.Hour, currentTime.Minute, 0);
			// Departures come back already sorted, so taking the first itemCount gives the nearest
			// ones. Trains still to come past midnight (stored on day two) go first, then the
			// day's own trains up to the same time on day two.
			var deps = GetDepartures(ts.AddDays(1)).Concat(GetDepartures(ts).FindAll(d => d.DepartureTime < ts.AddDays(1)));
			// Example: at 00:30, a train stored as 24:45 (day two 00:45) is listed before a 05:10
			// first train. At 23:50 the first query usually finds nothing, and the second yields
			// 23:55 and then 24:05.
			foreach (var d in deps)
			{
				result.Add(d);
				// Stops once itemCount entries are collected; with itemCount zero or less, every
				// remaining departure is returned.
				if (result.Count == itemCount) return result;
			}
			return result;
		}
		private List<Departure> GetDepartures(DateTime currentTime)
		{
			var result = new List<Departure>();

			// Every hour bucket is scanned and the result sorted afterwards, so the key order of
			// Hour does not matter.
			foreach(var h in Hour.Keys)
			{
				result.AddRange(Hour[h].FindAll(d => currentTime <= d.DepartureTime));
			}
			result.Sort((a, b) => a.DepartureTime < b.DepartureTime ? -1 : 1);

			return result;
		}


		public TimeTable()
		{
			Hour = new Dictionary<int, List<Departure>>();
			ArrivalTimeList = new List<ArrivalTime>();
		}

	}

	// HashSetは同じ値をはじく
	// 12:34abc
	// 同じ時刻に別な列車が発車する場合、列車の種別は"a,b,c"の3つになる
	public class Departure
	{
		public TimeTable Parent { get; set; }

		public HashSet<char> Notes { get; set; }

		public DateTime DepartureTime { get; set; }

		public string NotesString
		{
			get
			{
				var sb = new StringBuilder();
				foreach(var ch in Notes) { sb.Append(ch); }
				return sb.ToString();
			}
		}
		public string NotesViewString
		{
			get
			{
				var sb = new StringBuilder();
				// Every mark must have an entry in the root Notes, since the dictionary indexer
				// throws KeyNotFoundException otherwise; each text is followed by a space.
				foreach(char ch in Notes) { sb.Append(Parent.Parent.Notes[ch]).Append(' '); }
				return sb.ToString();
			}
		}

		public override string ToString()
		{
			// Doubled braces are literal, giving e.g. "[08:06 {Local }]"; a day-two time prints as
			// 00:mm here.
			return string.Format("[{0} {{{1}}}]", DepartureTime.ToString("HH:mm"), NotesViewString);
		}
	}
}
