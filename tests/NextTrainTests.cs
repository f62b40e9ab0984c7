/*
 * Feeds small timetables in the tile's text format through the parser and the tile view model, and
 * checks what a rider would see. That covers the title, the next departures with their note names
 * and arrival times, the weekday or holiday table chosen, hours past midnight, and how arrival
 * lines are read. Each parse logs to a NullLogger.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using clUtils.log;
using RalleTo.NextTrain.NextTrain;
using RalleTo.NextTrain.Utils;
using RalleTo.NextTrain.VM;
using Xunit;

namespace RalleToTests
{
    public class NextTrainTests
    {
        /// <summary>
        /// a: and b: name two note marks and # sets a title; $東京:30 b= adds an arrival 30 minutes
        /// after departure but none for mark b; a bracket line opens a day block; 6: 05 a15 b40
        /// lists minutes of hour 6 with optional marks.
        /// </summary>
        private const string TIMETABLE = @"; 本町駅 上り
a:快速 東京行
b:特急 大阪行
#本町駅 上り
$東京:30 b=
[MON][TUE][WED][THU][FRI]
#平日 本町駅 上り
6: 05 a15 b40
7: 00 a20
[SAT][SUN][HOL]
#休日 本町駅 上り
8: 10
";

        /// <summary>
        /// Writes the text as a Shift_JIS file and reads it back as the tile does.
        /// </summary>
        private static string ThroughShiftJisFile(string timetable)
        {
            // Without the code-pages provider, .NET cannot find shift_jis and GetEncoding throws.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "line.tbl");
            File.WriteAllBytes(path, Encoding.GetEncoding("shift_jis").GetBytes(timetable));
            // Loading with the detected encoding makes a wrong detection show up as a garbled
            // title.
            return NextTrainUtils.LoadTblFile(path, NextTrainUtils.DetectFileEncoding(path));
        }

        [Fact]
        public void ShiftJisTimetableFileShowsNextDeparturesOfTheDay()
        {
            var text = ThroughShiftJisFile(TIMETABLE);
            var vm = new NextTrainTileViewModel { Parser = new NextTrainParser { Logger = new NullLogger() }, TblDataString = text };
            vm.UpdateCurrentTimeTable(new DateTime(2026, 12, 14, 6, 10, 0), true);   // a Monday

            Assert.Equal("平日 本町駅 上り", vm.Title);
            Assert.Equal(new[] { "06:15", "06:40", "07:00" }, vm.Departures.Select(d => d.DepartureTimeString));
            Assert.Equal(new[] { "快速 東京行 ", "特急 大阪行 ", "" }, vm.Departures.Select(d => d.DepartureName));
            // 06:05 is already past at 06:10. 06:15 carries a, so 東京 is 06:15 + 30 = 06:45; 06:40
            // carries b, whose b= gives --:--; unmarked 07:00 gets 07:30.
            Assert.Equal(new[] { "\n東京: 06:45\n", "\n東京: --:--\n", "\n東京: 07:30\n" }, vm.Departures.Select(d => d.TransferTime));

            // Sunday falls in the [SAT][SUN][HOL] block, with its single train.
            vm.UpdateCurrentTimeTable(new DateTime(2026, 12, 13, 6, 10, 0), true);   // a Sunday
            Assert.Equal("休日 本町駅 上り", vm.Title);
            Assert.Equal(new[] { "08:10" }, vm.Departures.Select(d => d.DepartureTimeString));
        }

        private static TblData Parse(string text) => new NextTrainParser { Logger = new NullLogger() }.Parse(text);

        [Fact]
        public void ShortShiftJisTimetableFileKeepsItsTitle()
        {
            Assert.Equal("本町", Parse(ThroughShiftJisFile("#本町\n6: 05\n")).GetTimeTable(Weekday.MON).Title);
        }

        [Fact]
        public void WeekdayBlocksFallBackToTheAllTable()
        {
            // Lines before the first bracket block make the ALL table; both days of the [SAT][SUN]
            // block share one table object.
            var data = Parse("#毎日\n9: 00\n[SAT][SUN]\n#週末\n10: 00\n");

            Assert.Equal("毎日", data.GetTimeTable(Weekday.MON).Title);
            Assert.Equal("週末", data.GetTimeTable(Weekday.SAT).Title);
            Assert.Same(data.GetTimeTable(Weekday.SAT), data.GetTimeTable(Weekday.SUN));
            Assert.True(data.TimeTables.ContainsKey(Weekday.ALL));

            // Every weekday has its own table but holidays have none: they still fall back to ALL.
            var noHolidays = Parse("#毎日\n9: 00\n[MON][TUE][WED][THU][FRI]\n#平日\n10: 00\n[SAT][SUN]\n#週末\n11: 00\n");
            Assert.Equal("毎日", noHolidays.GetTimeTable(Weekday.HOL).Title);
        }

        [Fact]
        public void HoursPastMidnightAndNoteMarksOnMinutes()
        {
            // ab50 puts both marks on 23:50, and the 0: line after 23: is kept as hour 24.
            var table = Parse("a:急行\nb:最終\n23: 30 ab50\n0: 15\n").GetTimeTable(Weekday.MON);

            var next = table.GetNextDepartures(new DateTime(2026, 12, 14, 23, 40, 0), 3);

            Assert.Equal(new[] { 23, 24 }, table.Hour.Keys.OrderBy(h => h));
            // From 23:40 only 23:50 and 24:15 remain, so two come back although three are asked
            // for; hour 24 lands on day 2.
            Assert.Equal(new[] { new DateTime(1, 1, 1, 23, 50, 0), new DateTime(1, 1, 2, 0, 15, 0) }, next.Select(d => d.DepartureTime));
            Assert.Equal(new[] { 'a', 'b' }, next[0].Notes.OrderBy(c => c));
            Assert.Equal("24:15", new NextDepartureViewModel { Dep = next[1] }.DepartureTime);

            // Shortly after midnight the late train still to come goes first, then the day's first trains.
            var afterMidnight = table.GetNextDepartures(new DateTime(2026, 12, 15, 0, 10, 0), 3);
            Assert.Equal(new[] { new DateTime(1, 1, 2, 0, 15, 0), new DateTime(1, 1, 1, 23, 30, 0), new DateTime(1, 1, 1, 23, 50, 0) }, afterMidnight.Select(d => d.DepartureTime));
        }

        [Fact]
        public void ArrivalLinesReadBareOffsetsEqualsAndMarks()
        {
            // 終点 has default 10, a at 20, no arrival for b and a bare =; 途中 has only a default; 支線
            // has two bare numbers.
            var data = Parse("$終点:10 a20 b= =\n$途中:5\n$支線:7 8\n6: 00\n");
            var arrivals = data.GetTimeTable(Weekday.MON).ArrivalTimeList;

            Assert.Equal(new[] { "終点", "途中", "支線" }, arrivals.Select(a => a.StationName));
            Assert.Equal(20, arrivals[0].Query(new[] { 'a' }.ToHashSet()));
            Assert.Equal(-1, arrivals[0].Query(new[] { 'b' }.ToHashSet()));
            // The unlisted mark c gets -1 from a set query but the bare 10 from a single-mark
            // query, while 途中, with no bare =, gives its 5 for a set.
            Assert.Equal(-1, arrivals[0].Query(new[] { 'c' }.ToHashSet()));
            Assert.Equal(10, arrivals[0].Query('c'));
            Assert.Equal(5, arrivals[1].Query(new[] { 'a' }.ToHashSet()));
            Assert.Equal(7, arrivals[2].Query('a'));   // of several bare numbers the first counts
        }
    }
}
