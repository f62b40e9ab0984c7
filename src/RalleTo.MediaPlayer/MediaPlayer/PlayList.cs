/*
 * Keeps a playlist's title, source file and an observable list of MediaFile entries, and raises
 * property-change notifications when the title or file is set. Clone builds a separate playlist
 * whose list holds new MediaFile objects. Those objects share the FileInfo references, get cloned
 * artwork, and start with IsSelected false because that flag is not copied.
 */
using System;
using System.IO;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using clUtils.gui;
using RalleTo.Controllers;

namespace RalleTo.MediaPlayer.MediaPlayer
{
    public class PlayList : NotifiableViewModel, ICloneable
    {
        public PlayList()
        {
            _playMediaList = new ObservableCollection<MediaFile>();
        }

        private string? _playListTitle;
        public string? Title
        {
            get { return _playListTitle; }
            set
            {
                _playListTitle = value;
                OnPropertyChanged();
            }
        }

        private FileInfo? _playListFile;
        public FileInfo? PlayListFile
        {
            get { return _playListFile; }
            set
            {
                _playListFile = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Assigned only in the constructor and exposed without a setter, so bindings keep one
        /// collection instance and callers change it in place.
        /// </summary>
        private ObservableCollection<MediaFile> _playMediaList;
        public ObservableCollection<MediaFile> PlayMediaList
        {
            get { return _playMediaList; }
        }

        /// <summary>
        /// Adding items to the clone's list or changing its entries leaves the source playlist
        /// untouched, because every MediaFile is newly created.
        /// </summary>
        public object Clone()
        {
            var clone = new PlayList()
            {
                Title = this.Title,
                PlayListFile = this.PlayListFile,
            };
            foreach(var media in this.PlayMediaList)
            {
                clone.PlayMediaList.Add(new MediaFile()
                {
                    Title = media.Title,
                    Author = media.Author,
                    File = media.File,
                    Artwork = media.Artwork == null ? null : (BitmapImage?)media.Artwork.Clone(),
                });
            }
            return clone;
        }
    }
}
