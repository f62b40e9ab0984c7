/*
 * Holds the date-time tile's display formats and timer settings: countdown and reminder switches,
 * minute and second announcements, countdown length, reminder time and alarm sound file. Text
 * properties parse user input into the numeric or DateTime backing values. ValidCountdown and
 * ValidReminder return Visible when that text is invalid, so an error hint can show. Clone builds
 * a new instance through the setters, and the constructor wires the sound-file browse command.
 */
using clUtils.gui;
using RalleTo.DateTime.Utils;
using Microsoft.Win32;
using System;
using System.Windows;

namespace RalleTo.DateTime.VM
{
    /// <summary>
    /// 日付時刻プラグインのコントロール用ビューモデル.
    /// </summary>
    public class DateTimeTileViewModel : NotifiableViewModel
    {
        /// <summary>
        /// Browse alerm sound command
        /// </summary>
        public RelayCommand AlermFileBrowseCommand { get; set; }

        /// <summary>
        /// カウントダウンが有効かどうかの取得/設定.
        /// </summary>
        public bool UseTimerCountdown
        {
            get => _timerCountdown;
            set
            {
                _timerCountdown = value;
                OnPropertyChanged(nameof(this.UseTimerCountdown));
            }
        }

        /// <summary>
        /// リマインダーが有効かどうかの取得/設定.
        /// </summary>
        public bool UseTimerReminder
        {
            get => _timerReminder;
            set
            {
                _timerReminder = value;
                OnPropertyChanged(nameof(this.UseTimerReminder));
            }
        }

        /// <summary>
        /// 分読み上げ管理の取得/設定.
        /// </summary>
        public bool CountdownMinutes
        {
            get => _countDownMinutes;
            set
            {
                _countDownMinutes = value;
                OnPropertyChanged(nameof(this.CountdownMinutes));
            }
        }

        /// <summary>
        /// 秒読み上げ管理の取得/設定.
        /// </summary>
        public bool CountdownSeconds
        {
            get => _countDownSeconds;
            set
            {
                _countDownSeconds = value;
                OnPropertyChanged(nameof(this.CountdownSeconds));
            }
        }

        /// <summary>
        /// カウントダウン時間の取得/設定.
        /// </summary>
        public int CountdownTime
        {
            get => _countdownTime;
            set
            {
                _countdownTime = value;
                OnPropertyChanged(nameof(this.CountdownTime));
            }
        }

        /// <summary>
        /// カウントダウン時間の文字列の取得/設定.
        /// </summary>
        public string CountdownTimeText
        {
            get => _countdownTimerText;
            set
            {
                _countdownTimerText = value;
                // A failed parse writes 0, so "abc" sets the count to 0 while "90" sets 90. The
                // field is written directly, so CountdownTime is announced by hand.
                int.TryParse(value, out _countdownTime);
                OnPropertyChanged(nameof(this.CountdownTime));
                OnPropertyChanged(nameof(this.CountdownTimeText));
                OnPropertyChanged(nameof(this.ValidCountdown));
            }
        }

        /// <summary>
        /// 時間の有効性を取得
        /// </summary>
        public Visibility ValidCountdown
        {
            // Visible marks an error: text that is not an integer or is not positive, such as "0",
            // "-5" or null text.
            get => (!int.TryParse(_countdownTimerText, out var time) || time <= 0) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// リマインダーの取得/設定.
        /// </summary>
        public System.DateTime ReminderTime
        {
            get => _reminderTime;
            set
            {
                _reminderTime = value;
                OnPropertyChanged(nameof(this.ReminderTime));
            }
        }

        /// <summary>
        /// リマインダーの時刻.
        /// </summary>
        public string ReminderTimeText
        {
            get => _reminderTimeText;
            set
            {
                _reminderTimeText = value;
                // Parse returns MinValue on failure, so the strict comparison accepts any parsed
                // time.
                var time = TimeParserUtil.Parse(value);
                if (System.DateTime.MinValue < time)
                {
                    _reminderTime = time;
                    // On success the text is normalized, so "7:5" becomes "07:05". On failure the
                    // typed text stays and _reminderTime keeps its old value.
                    _reminderTimeText = time.ToString("HH:mm");
                    OnPropertyChanged(nameof(ReminderTime));
                }
                OnPropertyChanged(nameof(ReminderTimeText));
                // ValidReminder depends on the text, so it is announced after every change, valid
                // or not.
                OnPropertyChanged(nameof(ValidReminder));
            }
        }

        /// <summary>
        /// リマインダーの有効判定
        /// </summary>
        public Visibility ValidReminder
        {
            // This re-parses the text on each read. Only the text's format decides validity, and
            // null text counts as invalid.
            get => (System.DateTime.MinValue < TimeParserUtil.Parse(ReminderTimeText)) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// タイマーを使用するかどうかの取得/設定.
        /// </summary>
        public bool UseTimer
        {
            get => _useTimer;
            set
            {
                _useTimer = value;
                OnPropertyChanged(nameof(this.UseTimer));
            }
        }

        /// <summary>
        /// Countdown継続時間の取得/設定.
        /// </summary>
        public int RemainTime
        {
            get => _remainTime;
            set
            {
                _remainTime = value;
                OnPropertyChanged(nameof(this.RemainTime));
            }
        }

        /// <summary>
        /// タイマー満了時のサウンドファイル名.
        /// </summary>
        public string SoundFilePath
        {
            get => _soundFilePath;
            set
            {
                _soundFilePath = value;
                OnPropertyChanged(nameof(SoundFilePath));
            }
        }

        /// <summary>
        /// 曜日フォーマットの取得/設定.
        /// </summary>
        public string WeekdayFormat
        {
            get => _weekdayFormat;
            set
            {
                _weekdayFormat = value;
                OnPropertyChanged(nameof(WeekdayFormat));
            }
        }

        /// <summary>
        /// 日付フォーマットの取得/設定.
        /// </summary>
        public string DateFormat
        {
            get => _dateFormat;
            set
            {
                _dateFormat = value;
                OnPropertyChanged(nameof(DateFormat));
            }
        }

        /// <summary>
        /// フォーマットカルチャの取得/設定.
        /// </summary>
        public string FormatCulture
        {
            get => _formatCulture;
            set
            {
                _formatCulture = value;
                OnPropertyChanged(nameof(FormatCulture));
            }
        }

        /// <summary>
        /// Reference alerm file.
        /// </summary>
        private void BrowseAlermFile()
        {
            // Only .wav files are offered, and only one can be chosen.
            var dialog = new OpenFileDialog { Multiselect = false, FilterIndex = 0, Filter = "Wave Files (*.wav)|*.wav" };
            // ShowDialog returns a nullable bool. Cancelling keeps the previous path.
            if (dialog.ShowDialog() == true)
            {
                SoundFilePath = dialog.FileName;
            }
        }

        /// <summary>
        /// 設定のクローンを返す.
        /// </summary>
        /// <returns>クローンされた日付時刻プラグインのインスタンス</returns>
        public DateTimeTileViewModel Clone()
        {
            // The setters run in order. CountdownTimeText re-parses the text and overwrites the
            // copied CountdownTime. A parsable ReminderTimeText recomputes ReminderTime as the
            // next occurrence from the moment of cloning. The new instance gets its own browse
            // command from its constructor.
            return new DateTimeTileViewModel()
            {
                CountdownMinutes = CountdownMinutes,
                CountdownSeconds = CountdownSeconds,
                CountdownTime = CountdownTime,
                CountdownTimeText = CountdownTimeText,
                RemainTime = RemainTime,
                ReminderTime = ReminderTime,
                ReminderTimeText = ReminderTimeText,
                UseTimer = UseTimer,
                UseTimerCountdown = UseTimerCountdown,
                UseTimerReminder = UseTimerReminder,
                SoundFilePath = SoundFilePath,
                DateFormat = DateFormat,
                WeekdayFormat = WeekdayFormat,
                FormatCulture = FormatCulture
            };
        }

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public DateTimeTileViewModel() : base()
        {
            // Browsing is always allowed.
            AlermFileBrowseCommand = new RelayCommand((object x) => true, (object x) => { BrowseAlermFile(); });
        }

        #region internal parameters

        /// <summary>
        /// These backing fields are public, and writing them directly raises no change
        /// notification.
        /// </summary>
        public bool _timerCountdown;

        public bool _timerReminder;

        public bool _countDownMinutes;

        public bool _countDownSeconds;

        public int _countdownTime;

        /// <summary>
        /// Holds the last accepted reminder as a full date and time. It is set only by parsable
        /// text or by the ReminderTime setter.
        /// </summary>
        public System.DateTime _reminderTime;

        public string? _soundFilePath;

        public bool _useTimer;

        public int _remainTime;

        /// <summary>
        /// This is kept in step with _countdownTime only by the CountdownTimeText setter. The
        /// CountdownTime setter leaves the text as it is.
        /// </summary>
        public string _countdownTimerText;

        /// <summary>
        /// Starts null, which ValidReminder reports as invalid.
        /// </summary>
        public string _reminderTimeText;

        /// <summary>
        /// 曜日フォーマット
        /// </summary>
        public string? _weekdayFormat;

        /// <summary>
        /// 日付フォーマット
        /// </summary>
        public string? _dateFormat;

        /// <summary>
        /// フォーマットに使用するカルチャ
        /// </summary>
        public string? _formatCulture;
        #endregion
    }
}
