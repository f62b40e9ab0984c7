/*
 * Holds the state of the date and weekday format settings window, with a design-time subclass that
 * supplies fixed sample values. Each preview getter formats SourceDateTime with the entered format
 * (or a default) and culture, records success in its own flag, and announces IsValid. IsValid is
 * true only when both of the last previews succeeded. Validity therefore updates only when the
 * view reads the previews, which the format and culture setters prompt by announcing them.
 */
using clUtils.gui;
using RalleTo.DateTime.Utils;
using System;

namespace RalleTo.DateTime.VM
{
    /// <summary>
    /// 日付時刻設定画面のデザイン時のモデル.
    /// </summary>
    public class DateTimeSettingsWindowDummyModel : DateTimeSettingsWindowViewModel
    {
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public DateTimeSettingsWindowDummyModel() : base()
        {
            // The values are set through the setters, so the previews are announced just as in
            // normal editing.
            this.FormatCulture = "ja-jp";
            this.DateFormat = "yyyy/MM/dd";
            this.WeekdayFormat = "dddd";
        }
    }

    /// <summary>
    /// 日付時刻設定画面のビューモデル.
    /// </summary>
    public class DateTimeSettingsWindowViewModel : NotifiableViewModel
    {
        private string? _dateFormat;
        private string? _weekdayFormat;
        private string? _formatculture;
        /// <summary>
        /// These hold the results of the last FormattedDate and FormattedWeekday reads, and both
        /// start true.
        /// </summary>
        private bool _isDateValid;
        private bool _isWeekdayValid;

        /// <summary>
        /// 日付フォーマットの取得/設定.
        /// </summary>
        public string? DateFormat
        {
            get => _dateFormat;
            set
            {
                _dateFormat = value;
                this.OnPropertyChanged(nameof(DateFormat));
                this.OnPropertyChanged(nameof(FormattedDate));
            }
        }

        /// <summary>
        /// 曜日フォーマットの取得/設定.
        /// </summary>
        public string? WeekdayFormat
        {
            get => _weekdayFormat;
            set
            {
                _weekdayFormat = value;
                this.OnPropertyChanged(nameof(WeekdayFormat));
                this.OnPropertyChanged(nameof(FormattedWeekday));
            }
        }

        /// <summary>
        /// カルチャの取得/設定.
        /// </summary>
        public string? FormatCulture
        {
            get => _formatculture;
            set
            {
                _formatculture = value;
                OnPropertyChanged(nameof(FormatCulture));
                OnPropertyChanged(nameof(FormattedDate));
                // The culture feeds both previews, so both are announced.
                OnPropertyChanged(nameof(FormattedWeekday));
            }
        }

        /// <summary>
        /// 参照する日時の取得/設定.
        /// </summary>
        public System.DateTime SourceDateTime { get; set; }

        /// <summary>
        /// フォーマットされた日付.
        /// </summary>
        public string FormattedDate
        {
            get
            {
                try
                {
                    var format = (!string.IsNullOrWhiteSpace(this.DateFormat)) ? this.DateFormat : DateTimeProvider.DEFAULT_DATETIME_FORMAT;
                    // An unknown culture name or an invalid format string throws here and is
                    // caught below.
                    var culture = (this.FormatCulture != null) ? new System.Globalization.CultureInfo(this.FormatCulture) : System.Globalization.CultureInfo.CurrentCulture;
                    var ret = this.SourceDateTime.ToString(format, culture);
                    this._isDateValid = true;
                    // Announcing IsValid from within the getter makes a bound IsValid re-read
                    // after each preview.
                    base.OnPropertyChanged(nameof(IsValid));
                    return ret;

                }
                catch (Exception) { }
                // Any failure gives the literal preview "ERROR" and marks the date format invalid.
                this._isDateValid = false;
                base.OnPropertyChanged(nameof(IsValid));
                return "ERROR";
            }
        }

        /// <summary>
        /// フォーマットされた曜日.
        /// </summary>
        public string FormattedWeekday
        {
            get
            {
                try
                {
                    // This follows the same pattern as FormattedDate, with the weekday default and
                    // its own validity flag.
                    var format = (!string.IsNullOrWhiteSpace(this.WeekdayFormat)) ? this.WeekdayFormat : DateTimeProvider.DEFAULT_WEEKDAY_FORMAT;
                    var culture = (this.FormatCulture != null) ? new System.Globalization.CultureInfo(this.FormatCulture) : System.Globalization.CultureInfo.CurrentCulture;
                    var ret = this.SourceDateTime.ToString(format, culture);
                    this._isWeekdayValid = true;
                    base.OnPropertyChanged(nameof(IsValid));
                    return ret;
                }
                catch (Exception) { }
                this._isWeekdayValid = false;
                base.OnPropertyChanged(nameof(IsValid));
                return "ERROR";
            }
        }

        /// <summary>
        /// フォーマットが有効かどうか.
        /// </summary>
        public bool IsValid
        {
            get => (this._isDateValid && this._isWeekdayValid);
        }

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public DateTimeSettingsWindowViewModel() : base()
        {
            // The sample moment is captured once, so previews do not advance while the window is
            // open.
            this.SourceDateTime = System.DateTime.Now;
            this._isDateValid = true;
            this._isWeekdayValid = true;
        }
    }
}
