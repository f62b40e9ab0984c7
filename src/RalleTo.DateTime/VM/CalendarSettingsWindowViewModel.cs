/*
 * Edits the calendar settings: month-name and today formats and cultures with live samples, plus a
 * list of holiday rules. The constructor copies each HolidayInfo from a CalendarConfig. Config
 * builds a new CalendarConfig from the edited fields and a new list holding those copies.
 * Selection flows from CurrentHolidayIndex to CurrentHoliday, whose setter syncs the IsDayHoliday,
 * IsWeekdayHoliday and IsEveryMonth flags, and setting those flags writes back into the selected
 * holiday. The add and remove commands change the list and then the index, keeping the selection
 * in step.
 */
using clUtils.gui;
using RalleTo.DateTime.Utils;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace RalleTo.DateTime.VM
{
    /// <summary>
    /// カレンダー設定ウィンドウのビューモデル.
    /// </summary>
    public class CalendarSettingsWindowViewModel : NotifiableViewModel
    {
        private string _monthNameFormat;
        private string _monthNameCulture;
        private string _todayFormat;
        private string _todayCulture;
        private ObservableCollection<HolidayInfo> _holidays;
        /// <summary>
        /// -1 means no selection, and any index outside Holidays selects nothing.
        /// </summary>
        private int _currentHolidayIndex;
        private HolidayInfo _currentHoliday;
        /// <summary>
        /// These three flags are synced from the selected holiday only when a non-null holiday is
        /// selected. Clearing the selection leaves them as they were.
        /// </summary>
        private bool _everyMonth;
        private bool _dayHoliday;
        private bool _weekHoliday;

        /// <summary>
        /// 月名の書式の取得/設定.
        /// </summary>
        public string MonthNameFormat
        {
            get => _monthNameFormat;
            set
            {
                _monthNameFormat = value;
                OnPropertyChanged(nameof(MonthNameFormat));
                // MonthSample is computed on each read, so it is announced whenever one of its
                // inputs changes.
                OnPropertyChanged(nameof(MonthSample));
            }
        }

        /// <summary>
        /// 月名のカルチャの取得/設定.
        /// </summary>
        public string MonthNameCulture
        {
            get => _monthNameCulture;
            set
            {
                _monthNameCulture = value;
                OnPropertyChanged(nameof(MonthNameCulture));
                OnPropertyChanged(nameof(MonthSample));
            }
        }

        /// <summary>
        /// 当日の書式の取得/設定.
        /// </summary>
        public string TodayFormat
        {
            get => _todayFormat;
            set
            {
                _todayFormat = value;
                OnPropertyChanged(nameof(TodayFormat));
                OnPropertyChanged(nameof(TodaySample));
            }
        }

        /// <summary>
        /// 当日のカルチャの取得/設定.
        /// </summary>
        public string TodayCulture
        {
            get => _todayCulture;
            set
            {
                _todayCulture = value;
                OnPropertyChanged(nameof(TodayCulture));
                OnPropertyChanged(nameof(TodaySample));
            }
        }

        /// <summary>
        /// 休日一覧の取得/設定.
        /// </summary>
        public ObservableCollection<HolidayInfo> Holidays
        {
            get => _holidays;
            set
            {
                _holidays = value;
                OnPropertyChanged(nameof(Holidays));
            }
        }

        /// <summary>
        /// 現在選択中の休日の情報の取得/設定.
        /// </summary>
        /// <remarks>Holidaysにある要素と同じ参照が取得/設定される.</remarks>
        public HolidayInfo CurrentHoliday
        {
            get => _currentHoliday;
            set
            {
                _currentHoliday = value;

                // IsDayHoliday runs first. For a non-zero Day it clears Week and sets Weekday to
                // Sunday, so IsWeekdayHoliday then sees Week 0. A holiday with both Day and Week
                // set therefore keeps only its Day.
                if (value != null)
                {
                    IsDayHoliday = value.Day != 0;
                    IsWeekdayHoliday = value.Week != 0;
                    IsEveryMonth = (value.Month == 0);
                }

                OnPropertyChanged(nameof(CurrentHoliday));
                OnPropertyChanged(nameof(EditingCurrentHoliday));
                // WeekdaySelected is derived from the selected holiday, so the weekday choices
                // refresh with the selection.
                OnPropertyChanged(nameof(WeekdaySelected));
            }
        }

        /// <summary>
        /// Weekdayの日付設定用のゲーター/セッター.
        /// </summary>
        public bool[] WeekdaySelected
        {
            get
            {
                // There is one flag per DayOfWeek value, from Sunday (0) to Saturday (6). At most
                // one flag is true, and all are false with no selection.
                var ret = new bool[]
                {
                    (_currentHoliday != null && (int)_currentHoliday.Weekday == 0),
                    (_currentHoliday != null && (int)_currentHoliday.Weekday == 1),
                    (_currentHoliday != null && (int)_currentHoliday.Weekday == 2),
                    (_currentHoliday != null && (int)_currentHoliday.Weekday == 3),
                    (_currentHoliday != null && (int)_currentHoliday.Weekday == 4),
                    (_currentHoliday != null && (int)_currentHoliday.Weekday == 5),
                    (_currentHoliday != null && (int)_currentHoliday.Weekday == 6)
                };
                return ret;
            }
            set
            {
                // The array needs at least seven entries. The last true index wins, and an
                // all-false array leaves Weekday unchanged. No change is announced here.
                for(int i=0; i < 7; i++)
                {
                    if (_currentHoliday != null && value[i]) { _currentHoliday.Weekday = (DayOfWeek)i; };
                }
            }
        }

        /// <summary>
        /// 現在選択中の休日のインデックスの取得/設定.
        /// </summary>
        public int CurrentHolidayIndex
        {
            get => _currentHolidayIndex;
            set
            {
                _currentHolidayIndex = value;
                // An out-of-range index such as -1 clears the selection to null, which also
                // disables editing through EditingCurrentHoliday.
                this.CurrentHoliday = (0 <= value && value < Holidays.Count) ? Holidays[value] : null;
                OnPropertyChanged(nameof(CurrentHolidayIndex));
                // Remove is allowed only while an index is selected.
                RemoveHolidayCommand?.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// 休日が選択状態かどうかの取得/設定.
        /// </summary>
        /// <returns>休日が選択状態か</returns>
        public bool EditingCurrentHoliday
        {
            get => (CurrentHoliday != null);
        }

        /// <summary>
        /// 月指定なし状態かの取得/設定.
        /// </summary>
        public bool IsEveryMonth
        {
            get => _everyMonth;
            set
            {
                _everyMonth = value;
                // Selecting every month writes Month 0 into the selected holiday, which must be
                // set. Unchecking leaves Month at 0 until it is edited elsewhere.
                if (value)
                {
                    CurrentHoliday.Month = 0;
                }
                OnPropertyChanged(nameof(IsEveryMonth));
                OnPropertyChanged(nameof(EditableMonth));
            }
        }

        /// <summary>
        /// 月指定エリアの有効化判定
        /// </summary>
        public bool EditableMonth
        {
            get => !IsEveryMonth;
        }

        /// <summary>
        /// 指定日休日かどうかの取得/設定.
        /// </summary>
        public bool IsDayHoliday
        {
            get => _dayHoliday;
            set
            {
                _dayHoliday = value;
                OnPropertyChanged(nameof(IsDayHoliday));
                // Switching to a fixed-day rule resets the weekday part, so the n-th weekday test
                // in FindHoliday cannot match. Switching off changes nothing in the holiday.
                if (value)
                {
                    CurrentHoliday.Week = 0;
                    CurrentHoliday.Weekday = DayOfWeek.Sunday;
                }
            }
        }

        /// <summary>
        /// 曜日指定休日かどうかの取得/設定.
        /// </summary>
        public bool IsWeekdayHoliday
        {
            get => _weekHoliday;
            set
            {
                _weekHoliday = value;
                OnPropertyChanged(nameof(IsWeekdayHoliday));
                if (value)
                {
                    // Switching to a weekday rule clears Day, so the fixed-day test in FindHoliday
                    // cannot match.
                    CurrentHoliday.Day = 0;
                }
            }
        }

        /// <summary>
        /// 現在の月をサンプル表示するためのフォーマット済み文字列.
        /// </summary>
        public string MonthSample
        {
            // This is evaluated against the current time on every read. An unknown culture name
            // makes the CultureInfo constructor inside Format throw.
            get => System.DateTime.Now.Format(MonthNameFormat, MonthNameCulture, CalendarProvider.DEFAULT_MONTH_FORMAT);
        }

        /// <summary>
        /// 当日をサンプル表示するためのフォーマット済み文字列.
        /// </summary>
        public string TodaySample
        {
            get => System.DateTime.Now.Format(TodayFormat, TodayCulture, CalendarProvider.DEFAULT_TODAY_FORMAT);
        }

        /// <summary>
        /// 作成された設定.
        /// </summary>
        public CalendarConfig Config
        {
            // Produces a new list snapshot of the HolidayInfo copies that were edited in the window.
            get => new CalendarConfig()
            {
                MonthNameFormat = _monthNameFormat,
                MonthNameCulture = _monthNameCulture,
                DateFormat = _todayFormat,
                TodayCulture = _todayCulture,
                Holidays = Enumerable.ToList(_holidays)
            };
        }

        #region Command Definition

        /// <summary>
        /// 休日追加コマンドの取得.
        /// </summary>
        public RelayCommand AddHolidayCommand { get; private set; }
        /// <summary>
        /// 休日削除コマンドの取得.
        /// </summary>
        public RelayCommand RemoveHolidayCommand { get; private set; }

        #endregion

        /// <summary>
        /// コマンドを初期化する.
        /// </summary>
        private void InitCommands()
        {
            // Adding is always allowed. The new holiday is a fixed-day rule for today's month and
            // day, with an empty name.
            AddHolidayCommand = new RelayCommand((object x) => { return true; },
            (object x) =>
            {
                HolidayInfo h = new HolidayInfo()
                {
                    Name = "",
                    Month = System.DateTime.Now.Month,
                    Day = System.DateTime.Now.Day,
                    Week = 0,
                    Transfer = false,
                    Weekday = DayOfWeek.Sunday
                };
                this.Holidays.Add(h);
                // Selecting the new last item also syncs the flags: its Day is non-zero, so
                // IsDayHoliday becomes true.
                this.CurrentHolidayIndex = this.Holidays.Count - 1;
            });

            // CanExecute mirrors the index range check. The CurrentHolidayIndex setter re-raises
            // it, so the command follows the selection.
            RemoveHolidayCommand = new RelayCommand((object x) => { return (0 <= this.CurrentHolidayIndex && this.CurrentHolidayIndex < this.Holidays.Count); },
            (object x) =>
            {
                this.Holidays.RemoveAt(this.CurrentHolidayIndex);
                // Removal shifts later items down, so the index is reset instead of being left
                // pointing at a different holiday.
                this.CurrentHolidayIndex = -1;
            });
        }

        /// <summary>
        /// 指定のカレンダー設定を取り込む
        /// </summary>
        /// <param name="conf">カレンダー設定</param>
        public CalendarSettingsWindowViewModel(CalendarConfig conf) : this()
        {
            // Fields are assigned directly, so no change notifications fire during construction.
            // The chained constructor has already created _holidays.
            _monthNameFormat = conf.MonthNameFormat;
            _monthNameCulture = conf.MonthNameCulture;
            _todayFormat = conf.DateFormat;
            _todayCulture = conf.TodayCulture;
            // Copies are added, so edits made here leave the objects held by conf as they were.
            foreach (var holiday in conf.Holidays)
            {
                _holidays.Add(new HolidayInfo
                { Month = holiday.Month, Week = holiday.Week, Weekday = holiday.Weekday, Day = holiday.Day, Transfer = holiday.Transfer, Name = holiday.Name });
            }
        }

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public CalendarSettingsWindowViewModel() : base()
        {
            _holidays = new ObservableCollection<HolidayInfo>();
            // Nothing is selected until the list's selection sets the index.
            _currentHolidayIndex = -1;
            InitCommands();
        }
    }
}
