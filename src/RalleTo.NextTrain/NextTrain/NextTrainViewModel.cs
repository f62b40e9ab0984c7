/*
 * Wraps the timetable model in read-only view objects for display. TimeTableViewModel lists hour
 * rows from a TimeTable, and each row wraps its Departures for minute and mark display.
 * NextDepartureViewModel formats one upcoming departure with a 24-plus hour clock, its note texts
 * and the time remaining.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using clUtils;


namespace RalleTo.NextTrain.NextTrain
{
	public class TimeTableViewModel
	{
		public TimeTable Data { get; set; }
		
		public string Title
		{
			get
			{
				if (Data == null) { return ""; }
				return Data.Title;
			}
		}
		public List<DepartureListViewModel> DepartureList
		{
			get
			{
				var views = new List<DepartureListViewModel>();
				if (Data != null)
				{
					// Sorting the keys puts post-midnight hours (24 and above) after 23, and
					// HourView prints them as "24", "25".
					foreach (int k in Data.Hour.Keys.OrderBy(h => h))
					{
						views.Add(new DepartureListViewModel { Hour = k, Deps = Data.Hour[k] });
					}

				}
				return views;
			}
			
		}
		/// <summary>
		/// Requires Data to be set; unlike Title, there is no null check here.
		/// </summary>
		public List<TblNote> NotesList { get { return Data.Parent.NotesList; } }

	}
	public class DepartureListViewModel
	{
		public int Hour { get; set; }
		public List<Departure> Deps { get; set; }
		public string HourView { get { return Hour.ToString("00"); } }

		public List<DepartureViewModel> Departures
		{
			get
			{
				var views = new List<DepartureViewModel>();
				foreach (var d in Deps)
				{
					views.Add(new DepartureViewModel { Dep = d });
				}
				return views;
			}
		}

	}
	public class DepartureViewModel
	{
		public Departure Dep { get; set; }
		public string MinuteView { get { return Dep.DepartureTime.ToString("mm"); } }
		public string NotesString { get { return Dep.NotesString; } }
	}

	public class NextDepartureViewModel
	{
		public Departure Dep { get; set; }
		public string DepartureTime
		{
			get
			{
				var t = Dep.DepartureTime;
				// Day-two times show hours past 24, so 0001-01-02 00:15 gives "24:15".
				int tspH = (1 < t.Day ? 24 : 0) + t.Hour;
				return String.Format("{0:00}:{1:00}", tspH, t.Minute);
			}
		}
		public string TrainType
		{
			get
			{
				var data = Dep.Parent.Parent;
				StringBuilder sb = new StringBuilder();
				foreach (char k in Dep.Notes)
				{
					// Marks with no note text are skipped, whereas NotesViewString would throw on
					// them.
					if (!data.Notes.ContainsKey(k)) continue;
					sb.Append(data.Notes[k]).Append("\n");
				}
				return sb.ToString();
			}
		}
		public string RemainTime
		{
			get
			{
				var now = DateTime.Now;
				var now_ts = new DateTime(1, 1, 1, now.Hour, now.Minute, 0);
				// Now is moved to day one. At 00:30, a 24:45 train gives 1 day 15 minutes; Hours
				// ignores the day part, so the text reads "15 minutes.", while a 05:10 train gives
				// "4 Hrs, 40 min.".
				var dur = Dep.DepartureTime - now_ts;
				StringBuilder sb = new StringBuilder();
				if (0 < dur.Hours)
				{
					sb.Append($"{dur.Hours} Hrs, {dur.Minutes} min.");
				}
				else
				{
					sb.Append($"{dur.Minutes} minutes.");
				}
				return sb.ToString();
			}
		}
	}
}
