/*
 * Helpers for tile windows. EnableBlur marshals an AccentPolicy into unmanaged memory and passes
 * it to user32's SetWindowCompositionAttribute to give a window a blur or acrylic backdrop. The
 * styling methods color a tile's controls, and buttons get a style from Styles.xaml.
 * AdjustWindowPosition snaps a moved window to screen edges, then to nearby tiles with the
 * configured gap. GetTileContent and SetSettingPanelVisilirity find a tile's content and its named
 * settings panel, so the panel can be shown or hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

using static RalleTo.Controllers.AppConfig;

using RalleTo.Controllers;
using RalleTo.Windows;

namespace RalleTo.Utils
{
    /// <summary>
    /// ウィンドウの挙動に関する便利機能を提供します。
    /// </summary>
    public static class WindowControlUtils
    {

        #region Aeroglass functions, Structs

        /// <summary>
        /// トランザレン処理機能のAPI
        /// </summary>
        [DllImport("user32.dll")]
        internal static extern int SetWindowCompositionAttribute(IntPtr hwnd, ref WindowCompositionAttributeData data);

        /// <summary>
        /// Sequential layout keeps the fields in declaration order for the native side. Four 4-byte
        /// fields (the enum is int-based) make Marshal.SizeOf return 16.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct AccentPolicy
        {
            public AccentState AccentState;
            public int AccentFlags;
            public uint GradientColor;
            public int AnimationId;
        }
        /// <summary>
        /// Only the numeric values reach native code; EnableBlur sets just 3 and 4.
        /// </summary>
        internal enum AccentState
        {
            ACCENT_DISABLED = 1,

            // 大昔に使われたFluentデザイン。いまや使われていない
            ACCENT_ENABLE_GRADIENT = 0,

            // 背景のウィンドウやプログラムの色調を反映させるFluent Acrylicを利用。グラデーションの平面化の範囲の調整が可能
            ACCENT_ENABLE_TRANSPARENTGRADIENT = 2,

            // ブラー効果。単一色で追加する背景色を追加した場合、平面化されたブラーに。ブラーの平面深度調整が可能。
            ACCENT_ENABLE_BLURBEHIND = 3,

            // Fluent Acrylicを利用。ブラーの平面深度調整が可能。(Windows 10 v1803で実装された機能)
            ACCENT_ENABLE_ACRYLICBLURBEHIND = 4,

            // 使用不詳
            ACCENT_ENABLE_HOSTBACKDROP = 5,
            ACCENT_INVALID_STATE = 6,
        }
        internal enum WindowCompositionAttribute
        {
            WCA_ACCENT_POLICY = 19
        }
        internal struct WindowCompositionAttributeData
        {
            public WindowCompositionAttribute Attribute;
            public IntPtr Data;
            public int SizeOfData;
        }

        #endregion


        /// <summary>
        /// ウィンドウにトランザレントな背景を追加します。
        /// </summary>
        /// <param name="wnd">タイルウィンドウ</param>
        public static void EnableBlur(this Window wnd, AeroGlassType aeroglassType)
        {
            // Call this after the window has a native window; before that, Handle is IntPtr.Zero.
            var windowHelper = new WindowInteropHelper(wnd);

            // create policy
            AccentPolicy policy = new AccentPolicy();
            // A switch, not a cast, picks the accent state, so AeroGlassType values need not match
            // AccentState. NONE and UNDEFINED return before any native call and leave the window
            // as it is.
            switch (aeroglassType)
            {
                case AeroGlassType.ACRYLIC:
                    policy.AccentState = AccentState.ACCENT_ENABLE_ACRYLICBLURBEHIND;
                    policy.GradientColor = 0xFFFFFF;
                    break;
                case AeroGlassType.BLUR_BEHIND:
                    policy.AccentState = AccentState.ACCENT_ENABLE_BLURBEHIND;
                    policy.AccentFlags = 0;
                    policy.AnimationId = 2;
                    break;
                default:    // 効果を適用せず、背景はそのままになります。
                    return;
            }

            // The same 16-byte size sizes the buffer and is reported in SizeOfData.
            int accentStructSize = Marshal.SizeOf(policy);

            // convert policy object to pointer
            IntPtr accentPtr = Marshal.AllocHGlobal(accentStructSize);
            Marshal.StructureToPtr(policy, accentPtr, false);

            // create attribute object and convert it to pointer
            WindowCompositionAttributeData data = new WindowCompositionAttributeData();
            data.Attribute = WindowCompositionAttribute.WCA_ACCENT_POLICY;
            data.SizeOfData = accentStructSize;
            data.Data = accentPtr;

            SetWindowCompositionAttribute(windowHelper.Handle, ref data);

            // The buffer is freed once the native call returns. The struct was copied into it, so
            // policy itself needs no cleanup.
            Marshal.FreeHGlobal(accentPtr);
        }

        /// <summary>
        /// コントロールのスタイル
        /// </summary>
        /// <param name="controls"></param>
        /// <param name="fgColor"></param>
        /// <param name="disableColor"></param>
        public static void ApplyTileControlStylle(IEnumerable<FrameworkElement> controls, Brush fgColor, Brush disableColor)
        {
            // Buttons get the full tile button style. Any other element gets only its foreground,
            // and only if reflection finds a public Foreground property of type Brush, as on
            // TextBlock or Label; anything else is left as is.
            foreach (FrameworkElement ctl in controls)
            {
                var type = ctl.GetType();
                // Buttons are tested first, so they take the style path rather than the plain
                // foreground one.
                if (typeof(Button).IsAssignableFrom(type))
                {
                    ApplyButtonStyle((Button)ctl, fgColor, disableColor);
                }
                else if (type.GetProperty("Foreground", typeof(Brush)) != null)
                {
                    ApplyStaticControlStyle(ctl, fgColor);
                }
            }
        }

        /// <summary>
        /// コントロールの前景色を設定します。
        /// </summary>
        /// <param name="ctl"></param>
        /// <param name="fgColor"></param>
        public static void ApplyStaticControlStyle(FrameworkElement ctl, Brush fgColor)
        {
            var type = ctl.GetType();
            // Assumes the property exists, as ApplyTileControlStylle checks. On an element without
            // a Brush-typed Foreground, GetProperty returns null and this line throws.
            type.GetProperty("Foreground", typeof(Brush)).SetValue(ctl, fgColor);
        }

        /// <summary>
        /// RalleToアプリケーションが提供する前景色付きボタンの見た目にします。
        /// </summary>
        /// <param name="btn"></param>
        /// <param name="fgColor"></param>
        public static void ApplyButtonStyle(Button btn, Brush fgColor, Brush disableColor)
        {
            // Chage theme resource
            var rd = new ResourceDictionary() { Source = new Uri("pack://application:,,,/RalleTo.Core;component/Windows/Styles.xaml") };
            // A new dictionary is loaded on every call, and its style is edited before assignment.
            // WPF seals a style once it is applied, so the edits must come before the final
            // assignment.
            var style = rd["btnTileButton"] as Style;
            // Styles.xaml must define btnTileButton with Foreground, Background and Template
            // setters. Its first trigger must be a Trigger with Foreground and Background setters.
            // First throws if any of these is missing.
            style.Setters.Select(x => (Setter)x).First(x => x.Property.Name.Equals("Foreground")).Value = fgColor;
            // Alpha 0x01 of 0xFF makes the background all but invisible while keeping it a
            // non-null brush.
            style.Setters.Select(x => (Setter)x).First(x => x.Property.Name.Equals("Background")).Value = new SolidColorBrush(Color.FromArgb(0x01, 0, 0, 0));
            var template = style.Setters.Select(x => (Setter)x).First(x => x.Property.Name.Equals("Template")).Value;
            var trigger = style.Triggers[0] as Trigger;
            trigger.Setters.Select(x => (Setter)x).First(x => x.Property.Name.Equals("Foreground")).Value = disableColor;
            trigger.Setters.Select(x => (Setter)x).First(x => x.Property.Name.Equals("Background")).Value = new SolidColorBrush(Color.FromArgb(0x01, 0, 0, 0));

            btn.Style = style;
        }

        /// <summary>
        /// ウィンドウをデスクトップ境界、ウィンドウに合わせて移動させます。
        /// </summary>
        /// <param name="wnd">ウィンドウ</param>
        public static void AdjustWindowPosition(Window wnd)
        {
            // Screen edges are applied before other tiles, so when both are in reach, the tile
            // snap, done last, decides the final position.
            var screens = AppControllerProvider.Instance.ScreenInfoList;
            var wnds = AppControllerProvider.Instance.GetAllWindowList();

            AdjustWindowPositionScreenBorder(wnd, screens);
            // Tiles attract from 30 units, against 16 for screen edges, and the gap comes from the
            // TileMargin setting.
            AdjustWindowPositionOtherWindow(wnd, wnds, 30, AppControllerProvider.Instance.Config.TileMargin);
        }

        /// <summary>
        /// ウィンドウをデスクトップ境界に合わせます。
        /// </summary>
        /// <param name="wnd">対象ウィンドウ</param>
        /// <param name="screenBorders">画面</param>
        private static void AdjustWindowPositionScreenBorder(Window wnd, System.Windows.Forms.Screen[] screenBorders)
        {
            foreach (var s in screenBorders)
            {
                // Snap threshold of 16 pixels: a window with Left 1290 on a screen starting at X
                // 1280 moves to 1280. Screen bounds are device pixels while Left is in WPF units,
                // so the bounds are divided by the window's DPI scale first: at 150% a screen
                // starting at X 1920 starts at 1280.
                var dpi = VisualTreeHelper.GetDpi(wnd);
                var bounds = new Rect(s.Bounds.X / dpi.DpiScaleX, s.Bounds.Y / dpi.DpiScaleY, s.Bounds.Width / dpi.DpiScaleX, s.Bounds.Height / dpi.DpiScaleY);
                if (Math.Abs((wnd.Left) - bounds.X) < 16)
                {
                    wnd.Left = bounds.X;
                }
                else if (Math.Abs((wnd.Left + wnd.Width) - (bounds.X + bounds.Width)) < 16)
                {
                    // Right-edge snap, used only when the left edge did not snap. On a screen from
                    // X 0 to 1280, a 300-wide window at Left 975 has its right edge at 1275, 5
                    // off, so Left becomes 980.
                    wnd.Left = bounds.X + bounds.Width - wnd.Width;
                }
                if (Math.Abs((wnd.Top) - bounds.Y) < 16)
                {
                    wnd.Top = bounds.Y;
                }
                else if (Math.Abs((wnd.Top + wnd.Height) - (bounds.Y + bounds.Height)) < 16)
                {
                    wnd.Top = bounds.Y + bounds.Height - wnd.Height;
                }
            }
        }

        /// <summary>
        /// ウィンドウを他のウィンドウへ寄せます。
        /// </summary>
        /// <param name="wnd">対象ウィンドウ</param>
        /// <param name="windows">他のウィンドウ</param>
        /// <param name="magnetalityDistance">吸着距離</param>
        /// <param name="margin">呼応マージン</param>
        private static void AdjustWindowPositionOtherWindow(Window wnd, IEnumerable<TiledWindow> windows, double magnetalityDistance, double margin)
        {
            // Windows are handled in list order, and each one may move wnd again, so the last tile
            // in reach wins.
            foreach (var w in windows)
            {
                if (w.Equals(wnd)) { continue; }
                bool isFit = false;

                // X位置を調整
                if (wnd.Top <= w.Top + w.Height && w.Top <= wnd.Top + wnd.Height)
                {
                    if (Math.Abs((wnd.Left + wnd.Width) - w.Left) < magnetalityDistance)
                    {
                        // wnd's right edge is near w's left edge, so wnd moves left of w, leaving
                        // the margin. With w.Left 500, wnd width 200 and Left 285, the gap is 15,
                        // under 30, so with margin 10 Left becomes 290.
                        wnd.Left = w.Left - wnd.Width - margin;
                        isFit = true;
                    }
                    else if (Math.Abs((wnd.Left) - (w.Left + w.Width)) < magnetalityDistance)
                    {
                        wnd.Left = w.Left + w.Width + margin;
                        isFit = true;
                    }
                    if (isFit)
                    {
                        if (Math.Abs((wnd.Top) - (w.Top)) < magnetalityDistance)
                        {
                            wnd.Top = w.Top;
                        }
                        else if (Math.Abs((wnd.Top + wnd.Height) - (w.Top + w.Height)) < magnetalityDistance)
                        {
                            wnd.Top = w.Top + w.Height - wnd.Height;
                        }
                    }
                }

                // Y値を調整
                isFit = false;
                if (wnd.Left <= w.Left + w.Width && w.Left <= wnd.Left + wnd.Width)
                {
                    if (Math.Abs((wnd.Top + wnd.Height) - (w.Top)) < magnetalityDistance)
                    {
                        wnd.Top = w.Top - wnd.Height - margin;
                        isFit = true;
                    }
                    else if (Math.Abs((wnd.Top) - (w.Top + w.Height)) < magnetalityDistance)
                    {
                        wnd.Top = w.Top + w.Height + margin;
                        isFit = true;
                    }
                    if (isFit)
                    {
                        if (Math.Abs((wnd.Left) - (w.Left)) < magnetalityDistance)
                        {
                            wnd.Left = w.Left;
                        }
                        else if (Math.Abs((wnd.Left + wnd.Width) - (w.Left + w.Width)) < magnetalityDistance)
                        {
                            wnd.Left = w.Left + w.Width - wnd.Width;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ウィンドウからタイルコンテンツを取得します。
        /// </summary>
        /// <param name="wnd">タイルウィンドウ</param>
        /// <returns>タイルとそのデータを格納するタイルコンテンツオブジェクトに変換して返します。</returns>
        public static UserControl GetTileContent(this TiledWindow wnd)
        {
            // The window must contain a Grid named contentPanel, or panel is null and the next
            // line throws. The result is null when the grid is empty or its first child is not a
            // UserControl.
            Grid panel = wnd.FindName("contentPanel") as Grid;
            return (0 < panel.Children.Count ? panel.Children[0] : null) as UserControl;
        }

        /// <summary>
        /// Tile content must give its settings panel this Name for SetSettingPanelVisilirity to
        /// find it.
        /// </summary>
        public static readonly string NANE_SETTINGS_PANEL = "SettingPanel";

        /// <summary>
        /// タイル制御パネルの表示状態を設定します。
        /// </summary>
        /// <param name="ctl"></param>
        /// <param name="visibility"></param>
        public static void SetSettingPanelVisilirity(this UserControl ctl, Visibility visibility)
        {
            if (ctl == null) { return; }
            var sp = EnumControl(1, ctl);
            if (sp != null)
            {
                sp.Visibility = visibility;
            }
        }

        /// <summary>
        /// 論理ツリーからタイル制御パネルを検索します。
        /// </summary>
        /// <param name="level"></param>
        /// <param name="current"></param>
        private static FrameworkElement EnumControl(int level, FrameworkElement current)
        {
            // Depth-first search in logical-tree order. The first element with the panel name is
            // returned, and the starting element itself is never tested.
            foreach (var o in LogicalTreeHelper.GetChildren(current))
            {
                var obj = o as FrameworkElement;
                // Logical children may be plain objects such as strings, which have no Name and
                // are skipped.
                if (obj == null) { continue; }
                if (obj.Name == NANE_SETTINGS_PANEL)
                {
                    return obj;
                }

                var ret = EnumControl(level + 1, obj);
                if (ret != null)
                {
                    return ret;
                }
            }
            return null;
        }
    }
}
