using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using RalleTo.Controllers;
using RalleTo.MediaPlayer.VM;
using RalleTo.MediaPlayer.MediaPlayer;
using RalleTo.MediaPlayer.Utils;
using RalleTo.Plugins;
using RalleTo.Utils;

using clUtils.log;

namespace RalleTo.MediaPlayer {
    /// <summary>
    /// Tile provider for the media player; it allows only one open tile at a time and keeps that
    /// tile's playlist in "playlist.conf" under the provider config directory.
    /// </summary>
    public class MediaPlayerProvider : ITileProvider {
        public String Name {
            get { return "Media Player"; }
        }

        public Guid ProviderID {
            get { return new Guid("{870DD5DF-46D8-41CD-8685-8DC946E03FD5}"); }
        }

        private ILogger Logger { get; set; }

        /// <summary>
        /// Set when a tile is created and cleared by NotifyCloseTile for that same tile, when the
        /// host shuts it down or it unloads; while it is set, CreateTile throws.
        /// </summary>
        private MediaPleyerTile OpenTile { get; set; }

        public TileInfo CreateTile(IAppController controller, string parameter) {
            // A second tile is refused until the first one has been shut down or unloaded and
            // called NotifyCloseTile.
            if(OpenTile != null) {
                throw new NotAllowMultipleTileException();
            }

            var result = new MediaPleyerTile();

            result.ParentProvider = this;

            WindowControlUtils.ApplyTileControlStylle( new FrameworkElement[] { result.lblTitle, result.lblArtist, result.btnSettings, result.btnEditPlaylist, result.btnPrevious, result.btnForward, result.btnRepeat, result.btnPlay }, new SolidColorBrush(controller.Config.ForeGroundColor), new SolidColorBrush(Colors.Gray));
            // Set only after styling succeeds, so an exception while building the tile leaves the
            // provider free to create another.
            OpenTile = result;
            return new TileInfo() { UseAeroGlass = null, BackGroundColor = null, WindowTitle = this.Name, TileContent = result, TileHeight = 150, TileWidth = 310 };
        }

        public bool InitProvider(IAppController controller) {
            Logger = controller.Logger;

            return true;
        }

        public TileInfo RestoreTile(IAppController controller, Guid windowID) {
            // This goes through CreateTile, so restoring also throws when a tile already exists.
            var CurrentTile = CreateTile(controller , "");

            var playlistFile = new FileInfo(Path.Combine(FileUtils.GetProviderConfigDirectory(this, true).FullName, "playlist.conf"));

            if(playlistFile.Exists) {
                // The file's paths pass through a temporary playlist view model, so entries are
                // built the same way as those added in the editor.
                var viewModel = new PlayListWindowViewModel() { Logger = Logger, EditPlayList = new PlayList() };
                var contentModel = CurrentTile.TileContent.DataContext as MediaPlayerTileViewModel;

                try {
                    viewModel.AddPlayList(LoadPlaylistFile(playlistFile));
                } catch {
                    // The tile never gets a window, so its slot is freed before the failure goes on.
                    NotifyCloseTile(CurrentTile.TileContent as MediaPleyerTile);
                    throw;
                }
                foreach(var mediaFile in viewModel.EditPlayList.PlayMediaList) {
                    contentModel.CurrentPlayList.PlayMediaList.Add(mediaFile);
                }

                // Playback position always starts at the first entry after a restore; it is not
                // saved.
                contentModel.CurrentMediaIndex = 0;
                // The list was filled in place, so the commands that depend on its count are
                // re-queried here.
                contentModel.PlayCommand.RaiseCanExecuteChanged();
                contentModel.RepeatCommand.RaiseCanExecuteChanged();
            }

            return CurrentTile;
        }

        public void SaveProviderSession(IAppController controller) {
        }

        public void SaveTileSession(IAppController controller, Guid windowID, UserControl tile) {
            Logger.PrintPush( LogLevel.TRACE, $"[MediaPlayer] save tile session id {windowID.ToString()}");

            var viewModel = tile.DataContext as MediaPlayerTileViewModel;

            if(viewModel.CurrentPlayList != null && viewModel.CurrentPlayList.PlayMediaList != null) {
                var configDir = FileUtils.GetProviderConfigDirectory(this, true);

                var playlist = viewModel.CurrentPlayList.PlayMediaList;
                var encoding = new UTF8Encoding(false);

                // FileMode.Create truncates any older file, so the saved playlist replaces the
                // previous one instead of appending to it.
                using( var writer = new FileStream( Path.Combine(configDir.FullName, "playlist.conf" ), FileMode.Create ) ) {
                    foreach(var mediaFile in playlist) {
                        // Format is one full path per line as UTF-8 without a BOM, each line
                        // ending in a single LF byte. LoadPlaylistFile reads this same format
                        // back.
                        writer.Write( encoding.GetBytes( mediaFile.File.FullName ) );
                        writer.Write(new byte[]{ 0x0a});
                    }
                }
            }

            Logger.PrintPop( );
        }

        public void ShutdownProvider(IAppController controller) {
        }

        public void ShutdownTile(IAppController controller, Guid windowID, UserControl tile) {
            NotifyCloseTile(tile as MediaPleyerTile);
        }

        private string[] LoadPlaylistFile(FileInfo playlistFile) {
            Logger.PrintPush( LogLevel.TRACE, $"[MediaPlayer] restore playlist file {playlistFile.FullName}" ) ;

            var encoding = new UTF8Encoding(false);

            // Opened for reading only, so a read-only playlist file still loads.
            using(var reader = new FileStream( playlistFile.FullName, FileMode.Open, FileAccess.Read )) {
                // The whole file is read into one buffer sized from FileInfo.Length. The cast to
                // int below limits this to files under 2 GB.
                var dataBytes = new byte[playlistFile.Length];
                
                var readedSize = 0;
                // Stream.Read may return fewer bytes than asked for, so it loops until the full
                // length has been read.
                while(readedSize < playlistFile.Length) {
                    var fileSize = reader.Read(dataBytes, readedSize, (int)playlistFile.Length - readedSize);

                    readedSize += fileSize;
                }

                var rawFilePath = encoding.GetString( dataBytes );
                
                Logger.PrintPop();

                // Splitting on LF leaves an empty string after the last line; entries that are
                // empty or whitespace-only are dropped. For "a\nb\n" this gives ["a", "b"].
                return rawFilePath.Split(new [] {'\n'}).Where( x => { return 0 < x.Trim().Length; } ).ToArray();
            }
        }

        private void SavePlaylist(CoreController controller, DirectoryInfo confDir, IEnumerable<MediaFile> playlist) {
            var playlistFilePath = Path.Combine(confDir.FullName, "playlist.conf");
            FileUtils.SaveToJson( playlist , playlistFilePath , controller.Logger );
        }

        /// <summary>
        /// Called from ShutdownTile and the tile's Unloaded handler so a new tile can be created
        /// afterwards. A late call for an older tile leaves the current tile's slot taken.
        /// </summary>
        public void NotifyCloseTile(MediaPleyerTile tile) {
            if(OpenTile == tile) {
                OpenTile = null;
            }
        }
    }
}
