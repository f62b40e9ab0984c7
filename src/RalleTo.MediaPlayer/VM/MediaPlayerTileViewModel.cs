/*
 * Drives a compact player tile over a playlist. A current index into the playlist picks the media
 * whose title, author and artwork the tile shows, and a WPF MediaPlayer plays that media's file.
 * Setting CurrentPlayList resets the index to the first item, and each index change re-raises the
 * derived display properties and the CanExecute of Prev and Next. Play opens and starts the
 * current file or stops playback, Prev and Next move the index and reopen the file while playing,
 * and MediaEnded advances, wraps when repeat is on, or stops.
 */
using clUtils.gui;
using clUtils.log;
using RalleTo.MediaPlayer.MediaPlayer;
using RalleTo.MediaPlayer.Utils;
using System;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace RalleTo.MediaPlayer.VM
{
    public class MediaPlayerTileViewModel : NotifiableViewModel
    {
        public ILogger Logger { get; set; }

        private MediaPlayer.PlayList _currentPlayList;
        /// <summary>
        /// The field is assigned before the index is reset so the range check in CurrentMediaIndex
        /// sees the new list; an empty or null list therefore ends with the index at -1, not 0.
        /// </summary>
        public MediaPlayer.PlayList CurrentPlayList
        {
            get => _currentPlayList;
            set
            {
                _currentPlayList = value;
                CurrentMediaIndex = 0;
                OnPropertyChanged(nameof(CurrentPlayList));
                OnPropertyChanged(nameof(MediaCount));
                OnPropertyChanged(nameof(CurrentMediaIndex));
                OnPropertyChanged(nameof(CurrentMedia));
                OnPropertyChanged(nameof(PlayTitle));
                OnPropertyChanged(nameof(PlayAuthor));
                OnPropertyChanged(nameof(PlayArtwork));
                // Play and Repeat depend only on MediaCount, which changes here, so they are
                // refreshed here and not in the index setter.
                this.NextMediaCommand?.RaiseCanExecuteChanged();
                this.PrevMediaCommand?.RaiseCanExecuteChanged();
                this.PlayCommand?.RaiseCanExecuteChanged();
                this.RepeatCommand?.RaiseCanExecuteChanged();
            }
        }

        public int MediaCount => this._currentPlayList?.PlayMediaList.Count ?? 0;

        private int _currentMediaIndex;
        public int CurrentMediaIndex
        {
            get { return _currentMediaIndex; }
            set
            {
                // Any value outside 0..Count-1, or any value while no list is set, becomes -1,
                // meaning no current media. Example: with 3 items, 2 stays 2 while 3 and -1 both
                // give -1.
                this._currentMediaIndex =
                    value < 0 ? -1
                    : this._currentPlayList == null ? -1
                    : this._currentPlayList.PlayMediaList.Count <= value ? -1
                    : value;

                OnPropertyChanged(nameof(CurrentMediaIndex));
                OnPropertyChanged(nameof(CurrentMedia));
                OnPropertyChanged(nameof(PlayTitle));
                OnPropertyChanged(nameof(PlayAuthor));
                OnPropertyChanged(nameof(PlayArtwork));
                this.NextMediaCommand?.RaiseCanExecuteChanged();
                this.PrevMediaCommand?.RaiseCanExecuteChanged();
            }
        }
        /// <summary>
        /// Resolves the index against the list on every read; -1 gives null, which PlayTitle,
        /// PlayAuthor and PlayArtwork turn into empty text or the fallback image.
        /// </summary>
        private MediaPlayer.MediaFile CurrentMedia
        {
            get
            {
                if (0 <= CurrentMediaIndex)
                {
                    return CurrentPlayList.PlayMediaList[CurrentMediaIndex];
                }
                return null;
            }
        }
        public string PlayTitle { get { return CurrentMedia != null ? CurrentMedia.Title : ""; } }
        public string PlayAuthor { get { return CurrentMedia != null ? CurrentMedia.Author : ""; } }
        /// <summary>
        /// Falls back to the image loaded in the constructor both when there is no current media
        /// and when that media has no artwork.
        /// </summary>
        public ImageSource PlayArtwork
        {
            get
            {
                if (CurrentMedia != null)
                {
                    if (CurrentMedia.Artwork != null)
                    {
                        return CurrentMedia.Artwork;
                    }
                    return this._emptyArtwork;
                }
                return this._emptyArtwork;
            }
        }
  
        private System.Windows.Media.MediaPlayer MP { get; set; }

        private bool _isPlaying;
        public bool IsPlaying
        {
            get { return _isPlaying; }
            set
            {
                _isPlaying = value;
                OnPropertyChanged(nameof(IsPlaying));
                OnPropertyChanged(nameof(PlayButtonIcon));
            }
        }

        private bool _isRepeat;
        public bool IsRepeat
        {
            get { return _isRepeat; }
            set
            {
                _isRepeat = value;
                OnPropertyChanged(nameof(IsRepeat));
                OnPropertyChanged(nameof(RepeatButtonIcon));
            }
        }
        private static readonly string ICON_WMP_PLAY = char.ConvertFromUtf32(0x0E768);
        private static readonly string ICON_WMP_STOP = char.ConvertFromUtf32(0x0E769);
        private static readonly string ICON_WMP_ONETIME = char.ConvertFromUtf32(0x0E8ED);
        private static readonly string ICON_WMP_REPEAT = char.ConvertFromUtf32(0x0E8EE);
        public string PlayButtonIcon
        {
            get { return this.IsPlaying ? ICON_WMP_STOP : ICON_WMP_PLAY; }
        }
        public string RepeatButtonIcon
        {
            get { return this.IsRepeat ? ICON_WMP_REPEAT : ICON_WMP_ONETIME; }
        }

        public RelayCommand PrevMediaCommand { get; set; }
        public RelayCommand NextMediaCommand { get; set; }
        public RelayCommand PlayCommand { get; set; }
        public RelayCommand RepeatCommand { get; set; }

        private ImageSource _emptyArtwork;

        /// <summary>
        /// Toggles on IsPlaying: when stopped it opens the current media's file by full path and
        /// starts it, otherwise it stops the player; the flag, and with it the button glyph,
        /// follows the player call.
        /// </summary>
        private void PlayAndStop()
        {
            if (!this.IsPlaying)
            {
                MP.Open(new Uri(CurrentMedia.File.FullName));
                MP.Play();
                IsPlaying = true;
            }
            else
            {
                MP.Stop();
                IsPlaying = false;
            }
        }
        /// <summary>
        /// While stopped only the selection moves; while playing the newly selected file is opened
        /// and started at once. DoPrev does the same backwards.
        /// </summary>
        private void DoNext()
        {
            CurrentMediaIndex++;
            if (IsPlaying)
            {
                MP.Open(new Uri(CurrentMedia.File.FullName));
                MP.Play();
            }
        }
        private void DoPrev()
        {
            CurrentMediaIndex--;
            if (IsPlaying)
            {
                MP.Open(new Uri(CurrentMedia.File.FullName));
                MP.Play();
            }
        }
        private void SetRepeatMode()
        {
            IsRepeat = !IsRepeat;
        }
        /// <summary>
        /// Example with 3 items: ending item 0 or 1 calls DoNext, which plays the next item because
        /// IsPlaying is still true; ending item 2 restarts at item 0 when repeat is on, or else
        /// clears IsPlaying so the button shows play again.
        /// </summary>
        private void OnMediaEnd(object sender, EventArgs e)
        {
            if (CurrentMediaIndex < MediaCount - 1)
            {
                DoNext();
            }
            else if (IsRepeat)
            {
                CurrentMediaIndex = 0;
                MP.Open(new Uri(CurrentMedia.File.FullName));
                MP.Play();
            }
            else
            {
                IsPlaying = false;
            }
        }

        public MediaPlayerTileViewModel()
        {
            Logger = LoggerFactory.CreateLogger("clUtils.log.NullLogger");

            // No list is set yet, so this stores -1 whatever value is given; the commands are
            // still null, so the setter's refresh calls are skipped.
            this.CurrentMediaIndex = -1;

            var callingAssembly = Assembly.GetExecutingAssembly();
            this._emptyArtwork = new BitmapImage(new Uri("pack://application:,,,/Plugin.MediaPlayer;component/Resources/music_icon_large.png", UriKind.Absolute));

            this.MP = new System.Windows.Media.MediaPlayer();
            // The single player instance is reused by every play, next and previous action, so the
            // end handler always refers to what is playing.
            this.MP.MediaEnded += this.OnMediaEnd;
            // The first lambda of each command is its CanExecute test and the second its action:
            // Prev only past the first item, Next only before the last, Play whenever the list has
            // items, Repeat only with two or more items.
            this.PrevMediaCommand = new RelayCommand(
                (x) => { return 0 < this.CurrentMediaIndex; },
                (x) => { this.DoPrev(); });
            this.NextMediaCommand = new RelayCommand(
                (x) => { return this.CurrentMediaIndex < this.MediaCount - 1; },
                (x) => { this.DoNext(); });
            this.PlayCommand = new RelayCommand(
                (x) => { return 0 < this.MediaCount; },
                (x) => { this.PlayAndStop(); });
            this.RepeatCommand = new RelayCommand(
                (x) => { return 1 < this.MediaCount; },
                (x) => { this.SetRepeatMode(); });
        }
    }
}
