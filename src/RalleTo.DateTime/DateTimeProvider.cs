/*
 * Supplies date-and-time tiles that can also run a countdown or a reminder. A creation parameter
 * is parsed as command-line style options named count, time and sound, and the results become a
 * DateTimeTileViewModel. A restored tile instead gets its date format, weekday format and culture
 * from that window's datetime.conf. Saving a tile session writes only those three display settings
 * and records the window ID, so timer settings are not restored.
 */
using clUtils.util;
using RalleTo.Controllers;
using RalleTo.DateTime.Resources;
using RalleTo.DateTime.Utils;
using RalleTo.DateTime.VM;
using RalleTo.Plugins;
using RalleTo.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RalleTo.DateTime
{
    public class DateTimeProvider : ITileProvider
    {
        public static readonly string DEFAULT_DATETIME_FORMAT = "yyyy-MM-dd";
        public static readonly string DEFAULT_WEEKDAY_FORMAT = "dddd";

        public Guid ProviderID => new Guid("{d240708a-b294-4b26-bc91-6aae2366e7fb}");
        
        public string Name => "Date and Time";

        /// <summary>
        /// Collects the window ID of every tile whose session has been saved. It is created on the
        /// first save.
        /// </summary>
        private HashSet<Guid> SavedTileIDList { get; set; }

        public bool InitProvider(IAppController controller)
        {
            return true;
        }

        public TileInfo CreateTile(IAppController controller, String parameter)
        {
            DateTimeTileViewModel vm;

            if (parameter != null)
            {
                // ParseConfig throws ArgumentException on bad options, so the tile is not created.
                vm = ParseConfig(parameter);
            }
            else
            {
                vm = null;
            }

            return CreateDateTimeTile(controller, vm);
        }

        public TileInfo RestoreTile(IAppController controller, Guid windowID)
        {
            var confDir = FileUtils.GetWindowConfigDirectory(this, windowID, false);
            var conf = this.LoadConfig(controller, confDir);
            DateTimeTileViewModel vm = null;
            if(conf != null)
            {
                vm = new DateTimeTileViewModel()
                {
                    DateFormat = conf.DateFormat,
                    WeekdayFormat = conf.WeekdayFormat,
                    FormatCulture = conf.Culture,
                };
            }

            // Only the three display settings come back here, and any timer fields stay at the
            // view model's defaults.
            var tileInfo = this.CreateDateTimeTile(controller, null);
            tileInfo.TileContent.DataContext = vm;

            return tileInfo;
        }

        public TileInfo CreateDateTimeTile(IAppController controller, DateTimeTileViewModel vm)
        {

            var dt = new DateTimeTile();

            // The six display elements are styled with the host foreground color and gray before
            // any view model is attached.
            WindowControlUtils.ApplyTileControlStylle(new FrameworkElement[] { dt.lblTime, dt.lblSecond, dt.lblDate, dt.lblWeekday, dt.iconTimer, dt.lblTimer }, new SolidColorBrush(controller.Config.ForeGroundColor), new SolidColorBrush(Colors.Gray));

            if (vm != null)
            {
                dt.DataContext = vm;
            }

            var tileInfo = new TileInfo();
            tileInfo.TileContent = dt;
            tileInfo.WindowTitle = Name;
            tileInfo.TileWidth = 150;
            tileInfo.TileHeight = 150;
            tileInfo.UseAeroGlass = null;
            tileInfo.BackGroundColor = null;

            return tileInfo;
        }
        private DateTimeTileViewModel ParseConfig(String param)
        {
            // The parameter string is split into arguments and matched against three definitions,
            // each of which requires a value and may appear once.
            var argList = CommandLineUtils.ParseCommandLineArgs(param);

            var defList = new CommandLineOptionDefinition[] {
                new CommandLineOptionDefinition()
                {
                    RequireParam = true,
                    AllowMultiple = false,
                    LongSwitch = "count"
                },
                new CommandLineOptionDefinition()
                {
                    RequireParam = true,
                    AllowMultiple = false,
                    LongSwitch = "time"
                },
                new CommandLineOptionDefinition()
                {
                    RequireParam = true,
                    AllowMultiple = false,
                    LongSwitch = "sound"
                },

            };

            var commandLines = CommandLineUtils.Parse(argList, defList, false);

            // 不正値のチェック
            if(commandLines.Options.ContainsKey("count") 
                        && commandLines.Options["count"].First().Trim().Length == 0)
            {
                throw new System.ArgumentException(Strings.ARGS_COUNT_INVALID);
            }
            if (commandLines.Options.ContainsKey("time") 
                        && commandLines.Options["time"].First().Trim().Length == 0)
            {
                throw new System.ArgumentException(Strings.ARGS_TIME_INVALID);
            }
            if (commandLines.Options.ContainsKey("sound") 
                        && commandLines.Options["sound"].First().Trim().Length == 0)
            {
                throw new System.ArgumentException(Strings.ARGS_SOUND_MISSING);
            }

            // 必要なリソースを展開
            int count = 0;
            bool UseCountDownMinutes = false;
            bool UseCountDownSeconds = false;
            System.DateTime time = System.DateTime.MinValue;
            string soundFile = null;

            if (commandLines.Options.ContainsKey("count"))
            {
                var val = commandLines.Options["count"].First();
                // Plain digits or digits ending in s or S mean seconds, and a trailing m or M
                // means minutes. For example, "90" gives 90 seconds and "5m" gives count 5 in
                // minutes. Values such as "1.5m" or "-3" throw, and a number beyond int range
                // makes int.Parse throw OverflowException.
                if (Regex.IsMatch(val, @"^[0-9]+$"))
                {
                    UseCountDownSeconds = true;
                    count = int.Parse(val);
                }
                else if (Regex.IsMatch(val, @"^[0-9]+(s|S)$"))
                {
                    UseCountDownSeconds = true;
                    count = int.Parse(val.Substring(0, val.Length-1));
                }
                else if (Regex.IsMatch(val, @"^[0-9]+(m|M)$"))
                {
                    UseCountDownMinutes = true;
                    count = int.Parse(val.Substring(0, val.Length - 1));
                }
                else
                {
                    throw new System.ArgumentException(Strings.ARGS_COUNT_INVALID);
                }

                // A count of zero, such as "0s", is rejected, so a count above 0 later always
                // means a countdown was asked for.
                if(count == 0)
                {
                    throw new System.ArgumentException(Strings.ARGS_COUNT_INVALID);
                }
            }

            if (commandLines.Options.ContainsKey("time"))
            {
                time = TimeParserUtil.Parse(commandLines.Options["time"].First());

                // A parsed time of MinValue or earlier counts as unparseable.
                if(System.DateTime.MinValue < time )
                {
                    
                }
                else
                {
                    throw new System.ArgumentException(Strings.ARGS_TIME_INVALID);
                }
            }

            if (commandLines.Options.ContainsKey("sound"))
            {
                var soundpath = commandLines.Options["sound"].First();
                // The sound file must exist when the option is parsed, and %FILE% in the message
                // is replaced by the given path.
                if(new FileInfo(soundpath).Exists)
                {
                    soundFile = soundpath;
                }
                else
                {
                    throw new System.ArgumentException(Strings.ARGS_SOUND_FILE_NOT_FOUND.Replace("%FILE%", soundpath));
                }
            }

            // A countdown takes priority. For example, with count "10m" and time "12:30", UseTimer
            // and UseTimerCountdown are true, UseTimerReminder is false, CountdownTime is 10 with
            // CountdownMinutes set, and ReminderTimeText is "12:30" even though the reminder is
            // off.
            DateTimeTileViewModel vm = new DateTimeTileViewModel()
            {
                UseTimer = 0 < count || System.DateTime.MinValue < time,
                UseTimerCountdown = 0 < count,
                UseTimerReminder = count == 0 && System.DateTime.MinValue < time,
                CountdownTime = count,
                CountdownTimeText = 0 < count ? $"{count}" : "",
                CountdownMinutes = UseCountDownMinutes,
                CountdownSeconds = UseCountDownSeconds,
                ReminderTime = time,
                ReminderTimeText = System.DateTime.MinValue < time 
                                ? time.ToString("HH:mm")
                                : "",
                RemainTime = 0,
                SoundFilePath = soundFile
            };

            return vm;

        }

        public void SaveProviderSession(IAppController controller)
        {
            // Nothing to do for now.
        }

        public void SaveTileSession(IAppController controller, Guid windowID, UserControl tile)
        {
            // This reads the three display settings from the tile's current view model.
            var vm = tile.DataContext as DateTimeTileViewModel;

            var conf = new DateTimeConfig()
            {
                DateFormat = vm.DateFormat,
                WeekdayFormat = vm.WeekdayFormat,
                Culture = vm.FormatCulture,
            };

            var dir = FileUtils.GetWindowConfigDirectory(this, windowID, true);
            SaveConfg(controller, dir, conf);

            if(this.SavedTileIDList == null)
            {
                this.SavedTileIDList = new HashSet<Guid>();
            }
            // This is a HashSet, so saving the same window again adds no duplicate.
            this.SavedTileIDList.Add(windowID);
        }

        public void ShutdownProvider(IAppController controller)
        {
        }

        public void ShutdownTile(IAppController controller, Guid windowID, UserControl tile)
        {
        }

        private DateTimeConfig LoadConfig(IAppController controller, DirectoryInfo confDir)
        {
            string path = Path.Combine(confDir.FullName, "datetime.conf");
            FileInfo file = new FileInfo(path);
            if (file.Exists)
            {
                return FileUtils.LoadFromJson<DateTimeConfig>(path, controller.Logger);
            }
            // With no file it returns null, and RestoreTile then builds no view model from saved
            // settings.
            return null;
        }
        private void SaveConfg(IAppController controller, DirectoryInfo saveDir, DateTimeConfig conf)
        {
            // The file name must match the one in LoadConfig, or restored tiles would not find
            // their settings.
            string path = Path.Combine(saveDir.FullName, "datetime.conf");
            FileUtils.SaveToJson(conf, path, controller.Logger);
        }
    }
}
