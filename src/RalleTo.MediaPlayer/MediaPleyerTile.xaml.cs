/*
 * Tile control for the media player. Its constructor gives it a view model holding an empty
 * playlist. The edit button opens the playlist dialog on a clone of that list. Unloading hands the
 * tile back to the provider that created it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using RalleTo.Controllers;
using RalleTo.MediaPlayer.MediaPlayer;
using RalleTo.MediaPlayer.VM;
using RalleTo.MediaPlayer.Windows;

namespace RalleTo.MediaPlayer {
    public partial class MediaPleyerTile : UserControl {
        /// <summary>
        /// Set by the provider that created the tile; UserControl_Unloaded calls back into it, so
        /// it must be assigned before the tile unloads.
        /// </summary>
        public MediaPlayerProvider ParentProvider { get; set; }

        public MediaPleyerTile() {
            InitializeComponent();

            DataContext = new MediaPlayerTileViewModel() {
                Logger = AppControllerProvider.Instance.Logger,
                CurrentPlayList = new PlayList() { Title = ""  , PlayListFile = null }
            };
        }

        private void btnEditPlaylist_Click(object sender, RoutedEventArgs e) {
            var viewModel = this.DataContext as MediaPlayerTileViewModel;

            var editViewModel = new PlayListWindowViewModel();
            editViewModel.Logger = AppControllerProvider.Instance.Logger;
            // A null view model or playlist gives the dialog an empty list; otherwise the dialog
            // edits the Clone result rather than the tile's own list.
            editViewModel.EditPlayList = ( viewModel is null ) ? new PlayList() : ( ( viewModel.CurrentPlayList is null ) ? new PlayList() : viewModel.CurrentPlayList.Clone() as PlayList );

            var window = new PlayListWindow() { DataContext = editViewModel };
            var result = window.ShowDialog();
            // ShowDialog returns true only when OK set DialogResult; Cancel or closing the window
            // leaves the tile's playlist as it was.
            if(result.HasValue && result.Value) {
                viewModel.CurrentPlayList = editViewModel.EditPlayList;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e) {
            // Frees the provider's single-tile slot, and a closed tile stops playing.
            ParentProvider.NotifyCloseTile(this);
            var viewModel = this.DataContext as MediaPlayerTileViewModel;
            if(viewModel.IsPlaying) {
                viewModel.PlayCommand.Execute(null);
            }
        }
    }
}
