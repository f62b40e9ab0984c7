/*
 * Holds what a timetable tile shows: a title and a short list of upcoming departures with their
 * arrival times. Setting TblDataString parses the text into TimeTable, and setting TimeTable
 * forces a recompute of the departures for the current time. Later periodic calls recompute only
 * once the earliest shown train has gone. A null text resets the display to three empty slots.
 */
using clUtils.gui;

using RalleTo.NextTrain.NextTrain;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;

namespace RalleTo.NextTrain.VM
{
	public class NextTrainTileViewModel : NotifiableViewModel
	{
		/// <summary>
		/// The number of departures asked of the timetable on each refresh.
		/// </summary>
		private static readonly int DEFAULT_DEPARTURE_COUNT = 3;

		#region PublicProperty

		public class DepartureView
		{
			public DateTime DepartureTime { get; set; }

			public string DepartureTimeString
			{
				get
				{
					// An empty slot holds DateTime.MinValue, so its time is hidden rather than
					// shown as "00:00"; a train with no note mark has an empty name but is shown.
					return DepartureTime != DateTime.MinValue
						? DepartureTime.ToString("HH:mm")
						: "";
				}
			}

			public string DepartureName { get; set; }

			public string TransferTime { get; set; }

			public static DepartureView Empty
			{
				// Returns a new instance on each access, so the slots never share one object.
				get => new DepartureView
				{
					DepartureName = "",
					DepartureTime = DateTime.MinValue,
					TransferTime = "",
				};
			}
		}

		private string _title;
		public string Title
		{
			get
			{
				return _title;
			}

			set
			{
				_title = value;
				OnPropertyChanged("Title");
			}
		}

		private DepartureView[] _departures;
		public DepartureView[] Departures
		{
			get
			{
				return _departures;
			}

			set
			{
				_departures = value;
				OnPropertyChanged("Departures");
			}
		}

		private string _tblString;
		public string TblDataString
		{
			get
			{
				return _tblString;
			}

			set
			{
				_tblString = value;
				OnPropertyChanged("TblDataString");

				// A parser must be set before any text is assigned; otherwise the setter throws
				// InvalidOperationException.
				if (Parser != null)
				{
					if (value != null)
					{
						TimeTable = Parser.Parse(value);
					}
					else
					{
						Title = "";
						Departures = new[] {
							DepartureView.Empty,
							DepartureView.Empty,
							DepartureView.Empty,
						};
					}
				}
				else
				{
					throw new InvalidOperationException("Parser not specified.");
				}
			}
		}

		private TblData _timeTable;
		public TblData TimeTable
		{
			get
			{
				return _timeTable;
			}

			private set
			{
				_timeTable = value;
				OnPropertyChanged("TimeTable");
				UpdateCurrentTimeTable(DateTime.Now, true);
			}
		}

		public NextTrainParser Parser
		{
			get;
			set;
		}
		#endregion

		#region PublicMethods
		public void UpdateCurrentTimeTable(DateTime dt, bool forceUpdate)
		{
			if (TimeTable == null)
				return;

			// 更新する必要があるか判定
			// 前回の表示のうちもっとも早い列車時刻じゃなければスキップ
			if (!forceUpdate && Departures != null && 0 < Departures.Length)
			{
				var t = Departures[0].DepartureTime;
				if (dt.Hour * 60 + dt.Minute <= t.Hour * 60 + t.Minute)
					return;
			}

			// The day of week is cast to Weekday by its numeric value to pick that day's table.
			var day = (Weekday)dt.DayOfWeek;
			var timetable = TimeTable.GetTimeTable(day);
			var nexttrains = timetable.GetNextDepartures(dt, DEFAULT_DEPARTURE_COUNT);
			var views = new List<DepartureView>();

			foreach (var n in nexttrains)
			{
				var view = new DepartureView
				{
					DepartureTime = n.DepartureTime,
					DepartureName = n.NotesViewString,
					TransferTime = CreateArrivalString(n),
				};
				views.Add(view);
			}

			Title = timetable.Title;
			Departures = views.ToArray();
		}
		#endregion

		#region PrivateMethods

		/// <summary>
		/// Builds the arrival text: a leading newline, then one line per station. Each line shows
		/// the departure's hour and minute plus the queried minutes, or --:-- when the query is
		/// negative. Stations come from the departure's own table, else from the ALL-day table,
		/// else from the parent's list.
		/// </summary>
		static string CreateArrivalString(Departure dept)
		{
			const string NEXT_LINE = "\n";

			var sb = new StringBuilder();
			var arrivals = (0 < dept.Parent.ArrivalTimeList.Count)
				? dept.Parent.ArrivalTimeList
				: dept.Parent.Parent.TimeTables.ContainsKey(Weekday.ALL)
					? dept.Parent.Parent.TimeTables[Weekday.ALL].ArrivalTimeList
					: dept.Parent.Parent.ArrivalTimeList;

			if (0 < arrivals.Count)
			{
				sb.Append(NEXT_LINE);
				foreach (var a in arrivals)
				{
					sb.Append(a.StationName).Append(": ");
					if (a.Query(dept.Notes) < 0)
					{
						sb.Append("--:--");
					}
					else
					{
						// The base time uses year 1 and drops seconds. Adding minutes can pass
						// midnight: 23:50 plus 20 shows 00:10.
						DateTime baseDateTime = new DateTime(1, 1, 1, dept.DepartureTime.Hour, dept.DepartureTime.Minute, 0);
						sb.Append(baseDateTime.AddMinutes(a.Query(dept.Notes)).ToString("HH:mm"));
					}
					sb.Append(NEXT_LINE);
				}
			}

			return sb.ToString();
		}
		#endregion

		public NextTrainTileViewModel()
		{
			Title = "";
			Departures = new[] {
				DepartureView.Empty,
				DepartureView.Empty,
				DepartureView.Empty,
			};
			// TimeTable's setter then calls the update, which returns at once on null, so no
			// parser is needed here.
			TimeTable = null;
		}
	}

	public class NextTrainTileDummyModel : NextTrainTileViewModel
	{
		/// <summary>
		/// Fills in a fixed sample title and three departures, with no parser or timetable behind
		/// them.
		/// </summary>
		public NextTrainTileDummyModel()
		{
			Title = "Dummy Line (Sunday)";
			Departures = new[] {
				new NextTrainTileViewModel.DepartureView {
					DepartureName = "特急大阪行",
					DepartureTime = new DateTime(2020, 1, 1, 12, 34, 0),
					TransferTime = "12:50 Osaka\n13:45 Tokyo",
				},
				new NextTrainTileViewModel.DepartureView {
					DepartureName = "急行鹿児島行",
					DepartureTime = new DateTime(2020, 1, 1, 15, 00, 0),
					TransferTime = null,
				},
				new NextTrainTileViewModel.DepartureView {
					DepartureName = "夜行",
					DepartureTime = new DateTime(2020, 1, 1, 23, 40, 0),
					TransferTime = "06:00 Sapporo",
				},
			};
		}
	}
}
