/*
 * Exposes one AppConfig to the settings window as bindable properties. Each property reads and
 * writes that config object directly, so edits go into whatever instance was assigned; App passes
 * a clone. Colours are split into int channels; each change rebuilds the whole Color and re-raises
 * the matching preview brush. The background effect is shown as three radio-style flags derived
 * from the effect type, with a fallback to the older UseAeroGlass flag.
 */
using clUtils.gui;
using RalleTo.Controllers;
using System.Windows.Media;

namespace RalleTo.VM
{
    /// <summary>
    /// Config must be assigned before anything reads the other properties, because their getters
    /// dereference _config without a null check.
    /// </summary>
    public class SettingsWindowViewModel : NotifiableViewModel
    {
        /// <summary>
        /// 設定
        /// </summary>
        private AppConfig _config;

        public AppConfig Config
        {
            get { return _config; }
            // Swapping the config raises every derived property, so all bound controls reread from
            // the new instance.
            set { _config = value; OnPropertyChanged("Config"); OnPropertyChanged("ShowButtonMouseoverOnly"); OnPropertyChanged("UseAutoPosition"); OnPropertyChanged("TileMargin"); OnPropertyChanged("FGColor"); OnPropertyChanged("FGRed"); OnPropertyChanged("FGGreen"); OnPropertyChanged("FGBlue"); OnPropertyChanged("BGColor"); OnPropertyChanged("BGRed"); OnPropertyChanged("BGGreen"); OnPropertyChanged("BGBlue"); OnPropertyChanged("BGAlpha"); OnPropertyChanged("UseAeroGlass"); OnPropertyChanged("IsGlassNone"); OnPropertyChanged("IsGlassBlur"); OnPropertyChanged("IsGlassAcrylic"); }
        }

        /// <summary>
        /// マウスオーバー時のみバー表示
        /// </summary>
        public bool ShowButtonMouseoverOnly
        {
            get { return _config.ShowButtonMouseoverOnly; }
            set { _config.ShowButtonMouseoverOnly = value; OnPropertyChanged("ShowButtonMouseoverOnly"); }
        }

        /// <summary>
        /// 配置位置を自動で決定
        /// </summary>
        public bool UseAutoPosition
        {
            get { return _config.UseAutoPosition; }
            set { _config.UseAutoPosition = value; OnPropertyChanged("UseAutoPosition"); }
        }

        /// <summary>
        /// タイル間の余白
        /// </summary>
        public int TileMargin
        {
            // The stored margin is cast to int for the binding. A whole-number value from the
            // control is written back.
            get { return (int)_config.TileMargin; }
            set { _config.TileMargin = value; OnPropertyChanged("TileMargin"); }
        }

        /// <summary>
        /// 前面の色
        /// </summary>
        public SolidColorBrush FGColor
        {
            // A new brush is created on every read, which reflects the current colour once FGColor
            // is raised.
            get { return new SolidColorBrush(_config.ForeGroundColor); }
        }

        /// <summary>
        /// 前面色 赤
        /// </summary>
        public int FGRed
        {
            get { return _config.ForeGroundColor.R; }
            set
            {
                // A Color is a value type read as a copy, so the new colour is built and assigned
                // back as a whole.
                var color = _config.ForeGroundColor;
                // The cast to byte keeps the low eight bits, so 256 becomes 0 and 300 becomes 44.
                // Callers are expected to stay within 0–255.
                _config.ForeGroundColor = Color.FromArgb(color.A, (byte)value, color.G, color.B);
                // FGColor is raised as well so the preview brush picks up the changed channel.
                OnPropertyChanged("FGRed"); OnPropertyChanged("FGColor");
            }
        }

        /// <summary>
        /// 前面色 緑
        /// </summary>
        public int FGGreen
        {
            get { return _config.ForeGroundColor.G; }
            set
            {
                var color = _config.ForeGroundColor;
                _config.ForeGroundColor = Color.FromArgb(color.A, color.R, (byte)value, color.B);
                OnPropertyChanged("FGGreen"); OnPropertyChanged("FGColor");
            }
        }

        /// <summary>
        /// 前面色 青
        /// </summary>
        public int FGBlue
        {
            get { return _config.ForeGroundColor.B; }
            set
            {
                var color = _config.ForeGroundColor;
                _config.ForeGroundColor = Color.FromArgb(color.A, color.R, color.G, (byte)value);
                OnPropertyChanged("FGBlue"); OnPropertyChanged("FGColor");
            }
        }

        /// <summary>
        /// 背景の色
        /// </summary>
        public SolidColorBrush BGColor
        {
            get { return new SolidColorBrush(_config.BackgroundColor); }
        }

        /// <summary>
        /// 背景色 赤
        /// </summary>
        public int BGRed
        {
            get { return _config.BackgroundColor.R; }
            set
            {
                var color = _config.BackgroundColor;
                // Alpha and the other two channels are carried over unchanged; only red is
                // replaced.
                _config.BackgroundColor = Color.FromArgb(color.A, (byte)value, color.G, color.B);
                OnPropertyChanged("BGRed"); OnPropertyChanged("BGColor");
            }
        }

        /// <summary>
        /// 背景色 緑
        /// </summary>
        public int BGGreen
        {
            get { return _config.BackgroundColor.G; }
            set
            {
                var color = _config.BackgroundColor;
                _config.BackgroundColor = Color.FromArgb(color.A, color.R, (byte)value, color.B);
                OnPropertyChanged("BGGreen"); OnPropertyChanged("BGColor");
            }
        }

        /// <summary>
        /// 背景色 青
        /// </summary>
        public int BGBlue
        {
            get { return _config.BackgroundColor.B; }
            set
            {
                var color = _config.BackgroundColor;
                _config.BackgroundColor = Color.FromArgb(color.A, color.R, color.G, (byte)value);
                OnPropertyChanged("BGBlue"); OnPropertyChanged("BGColor");
            }
        }

        /// <summary>
        /// 背景素材の透明度
        /// </summary>
        public int BGAlpha
        {
            get { return _config.BackgroundColor.A; }
            set
            {
                var color = _config.BackgroundColor;
                // Alpha goes into the background colour itself, so 0 is fully transparent and 255
                // fully opaque. The same byte wrapping as the colour channels applies.
                _config.BackgroundColor = Color.FromArgb((byte)value, color.R, color.G, color.B);
                OnPropertyChanged("BGAlpha"); OnPropertyChanged("BGColor");
            }
        }

        /// <summary>
        /// 背景を半透明のガラスにするフラグ
        /// </summary>
        public bool UseAeroGlass
        {
            get { return _config.UseAeroGlass; }
            set { _config.UseAeroGlass = value; OnPropertyChanged("UseAeroGlass"); }
        }

        /// <summary>
        /// 背景エフェクト選択 なし
        /// </summary>
        public bool IsGlassNone
        {
            // When the effect type is UNDEFINED, the older UseAeroGlass flag decides: false reads as
            // None and true as Blur. Acrylic is only ever read from the effect type.
            get { return AppConfig.AeroGlassType.UNDEFINED != _config.AeroglassEffectType ? AppConfig.AeroGlassType.NONE == _config.AeroglassEffectType : !_config.UseAeroGlass; }
            set
            {
                if (value)
                {
                    // Each effect setter clears UseAeroGlass and sets a concrete type, so the
                    // UNDEFINED fallback no longer applies. Only true is acted on; the false that the
                    // radio group sends to the deselected buttons is ignored.
                    _config.UseAeroGlass = false;
                    _config.AeroglassEffectType = AppConfig.AeroGlassType.NONE;
                    OnPropertyChanged("IsGlassNone");
                }
            }
        }

        /// <summary>
        /// 背景エフェクト選択 WIndows10-Blur
        /// </summary>
        public bool IsGlassBlur
        {
            // Mirrors IsGlassNone's fallback. With no effect type set, a true UseAeroGlass reads
            // as Blur.
            get { return AppConfig.AeroGlassType.UNDEFINED != _config.AeroglassEffectType ? AppConfig.AeroGlassType.BLUR_BEHIND == _config.AeroglassEffectType : _config.UseAeroGlass; }
            set
            {
                if (value)
                {
                    _config.UseAeroGlass = false;
                    _config.AeroglassEffectType = AppConfig.AeroGlassType.BLUR_BEHIND;
                    OnPropertyChanged("IsGlassBlur");
                }
            }
        }

        /// <summary>
        /// 背景エフェクト選択 WIndows10-Acrylic
        /// </summary>
        public bool IsGlassAcrylic
        {
            // No fallback here: an UNDEFINED effect type always reads as not Acrylic.
            get { return AppConfig.AeroGlassType.ACRYLIC == _config.AeroglassEffectType; }
            set
            {
                if (value)
                {
                    _config.UseAeroGlass = false;
                    _config.AeroglassEffectType = AppConfig.AeroGlassType.ACRYLIC;
                    OnPropertyChanged("IsGlassAcrylic");
                }
            }
        }
    }
}
