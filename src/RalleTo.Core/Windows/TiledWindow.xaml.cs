/*
 * Code-behind for a tile window whose handlers read AppControllerProvider.Instance.Config on every
 * event, so setting changes apply from the next event on. With ShowButtonMouseoverOnly set, the
 * settings panel is hidden on load and shown only while the mouse is over the tile. With
 * UseAutoPosition set, each move snaps the window. A left-button press drags it, and closing
 * removes it from the controller by WindowID.
 */
using System;
using System.Windows;
using System.Windows.Input;

using RalleTo.Controllers;
using RalleTo.Utils;

using static RalleTo.Utils.WindowControlUtils;

namespace RalleTo.Windows
{
    public partial class TiledWindow : Window
    {
        /// <summary>
        /// Must hold the ID the controller registered for this window; closing passes it to
        /// DeleteWindow.
        /// </summary>
        public Guid WindowID { get; set; }
        public TiledWindow()
        {
            InitializeComponent();
        }
        private void TiledWindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            if (AppControllerProvider.Instance.Config.ShowButtonMouseoverOnly)
            {
                this.GetTileContent().SetSettingPanelVisilirity(Visibility.Collapsed);
            }
        }
        private void TiledWindow_LocationChanged(object sender, EventArgs e)
        {
            if (AppControllerProvider.Instance.Config.UseAutoPosition)
            {
                WindowControlUtils.AdjustWindowPosition(this);
            }
        }
        private void TiledWindow_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
        private void TiledWindowBase_Closed(object sender, System.EventArgs e)
        {
            AppControllerProvider.Instance.DeleteWindow(this.WindowID);
        }
        private void TiledWindowBase_MouseEnter(object sender, MouseEventArgs e)
        {
            if (AppControllerProvider.Instance.Config.ShowButtonMouseoverOnly)
            {
                this.GetTileContent().SetSettingPanelVisilirity(Visibility.Visible);
            }
        }
        private void TiledWindowBase_MouseLeave(object sender, MouseEventArgs e)
        {
            if (AppControllerProvider.Instance.Config.ShowButtonMouseoverOnly)
            {
                this.GetTileContent().SetSettingPanelVisilirity(Visibility.Collapsed);
            }
        }
    }
}
