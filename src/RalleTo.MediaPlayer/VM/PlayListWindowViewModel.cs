/*
 * Edits the media list of a playlist: given paths are expanded into media items, filtered against
 * paths already in the list, and then appended, inserted at a position or moved there. Commands
 * let the user pick files in a dialog, remove selected items or clear the list. Folders are
 * scanned recursively, MP3 and WMA files are read through MediaPlayerUtils and playlist files
 * contribute their own items, and items are compared by full path throughout. EditPlayList must be
 * set before any command or list method runs, since each reads its PlayMediaList.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using clUtils.gui;
using Microsoft.Win32;
using RalleTo.MediaPlayer.MediaPlayer;
using RalleTo.MediaPlayer.Utils;
using System.Collections.ObjectModel;
using clUtils.log;

namespace RalleTo.MediaPlayer.VM
{
    public class PlayListWindowViewModel : NotifiableViewModel
    {
        public ILogger Logger { get; set; }
        private MediaPlayer.PlayList _editPlayList;
        public RelayCommand AddCommand { get; set; }
        public RelayCommand RemoveSelectedCommand { get; set; }
        public RelayCommand RemoveAllCommand { get; set; }
        public MediaPlayer.PlayList EditPlayList
        {
            get { return this._editPlayList; }
            set
            {
                this._editPlayList = value;
                OnPropertyChanged(nameof(EditPlayList));
            }
        }

        #region Command Method

        /// <summary>
        /// Returns the number of items actually appended; paths already in the list or repeated in
        /// the input are skipped, so adding the same folder twice adds nothing the second time.
        /// </summary>
        public int AddPlayList(string[] filePathList)
        {
            Logger.PrintPush(LogLevel.DEBUG, "Add media to playlist.");

            var addMedias = GetMediaFilesRecursive(filePathList);
            var needList = FindNotExistedFiles(addMedias, this.EditPlayList.PlayMediaList);

            foreach (var addMedia in needList)
            {
                this.EditPlayList.PlayMediaList.Add(addMedia);
            }

            UpdateUI();

            Logger.PrintPop();
            return needList.Count();
        }

        public int InsertPlayList(string[] filePathList, int position)
        {
            Logger.PrintPush(LogLevel.DEBUG, $"Insert media to playlist position {position}.");
            // A position before the start, or at or past the end, falls back to appending; the log
            // scope is popped first because AddPlayList opens its own.
            if (position < 0 || EditPlayList.PlayMediaList.Count <= position)
            {
                Logger.PrintPop();
                return AddPlayList(filePathList);
            }

            var addMedias = GetMediaFilesRecursive(filePathList);
            var needList = FindNotExistedFiles(addMedias, this.EditPlayList.PlayMediaList);

            var inPos = position;
            // Incrementing the position keeps the new items in scan order: inserting X and Y at 1
            // into A B C gives A X Y B C.
            foreach (var addMedia in needList)
            {
                this.EditPlayList.PlayMediaList.Insert(inPos++, addMedia);

            }

            UpdateUI();

            Logger.PrintPop();
            return needList.Count();
        }

        public void MovePlayList(IEnumerable<MediaFile> moveItemList, int position)
        {
            Logger.PrintPush(LogLevel.DEBUG, $"Move {moveItemList.Count()} items move to position {position}.");

            // The target is computed before anything is removed, because GetInsertPositionItem
            // reads the list at its current indices; an out-of-range position gives -1, meaning
            // append at the end.
            var inPos = (position < 0)
                ? -1
                : (EditPlayList.PlayMediaList.Count() <= position)
                    ? -1
                    : this.GetInsertPositionItem(this.EditPlayList.PlayMediaList, moveItemList, position);

            //  different list = compare with file property
            for (int i = (this.EditPlayList.PlayMediaList.Count - 1); 0 <= i; i--)
            {
                // Walking from the end lets RemoveAt run without shifting the indices still to be
                // visited.
                if (moveItemList.Any(x => (x.File.FullName == this.EditPlayList.PlayMediaList[i].File.FullName)))
                {
                    this.EditPlayList.PlayMediaList.RemoveAt(i);
                }
            }

            //  add move items
            if (inPos < 0)
            {
                // Moved items are added in their order within moveItemList, not their former order
                // in the playlist.
                foreach (var mItem in moveItemList)
                {
                    this.EditPlayList.PlayMediaList.Add(mItem);
                }
            }
            else
            {
                // Several moved items are placed side by side from inPos on, each directly after
                // the one before.
                var pos = inPos;
                foreach (var mItem in moveItemList)
                {
                    this.EditPlayList.PlayMediaList.Insert(pos++, mItem);
                }
            }

            UpdateUI();
            Logger.PrintPop();
        }
        /// <summary>
        /// Counts the non-moved items before position to find where the target lands once the moved
        /// items are removed. Example: in A B C D, moving B to position 3 counts A and C to get
        /// 2, so B is inserted before D in A C D. Dropping onto a moved item leaves the order as it was.
        /// </summary>
        private int GetInsertPositionItem(ObservableCollection<MediaFile> playlist, IEnumerable<MediaFile> moveItemList,  int position)
        {
            int result = 0;

            for (int i = 0; i < position; i++)
            {
                var item = playlist[i];
                if (!moveItemList.Any(x => (x.File.FullName == item.File.FullName)))
                {
                    result++;
                }
            }
            return result;
        }

        /// <summary>
        /// Each path is tried as a directory first and then as a file; a path that is neither is
        /// skipped without error. Results keep the order of the input paths.
        /// </summary>
        private IEnumerable<MediaFile> GetMediaFilesRecursive(IEnumerable<string> filePathList)
        {
            var result = new List<MediaFile>();

            // find all media files in the given paths
            foreach (string path in filePathList)
            {
                Logger.PrintPush(LogLevel.DEBUG, path);
                var di = new DirectoryInfo(path);
                // if it is a directory then search for all subdirectories  
                if (di.Exists)
                {
                    result.AddRange(FindMediaFiles(di));
                }
                else
                {
                    var fi = new FileInfo(path);
                    if (fi.Exists)
                    {
                        result.AddRange(FindMediaFiles(fi));
                    }
                }
                Logger.PrintPop();
            }

            return result;
        }
        /// <summary>
        /// Recurses through a directory, taking its files before its subdirectories, so items come
        /// out folder by folder. Files of an unrecognised type add nothing, and a playlist file
        /// adds the items it lists rather than itself.
        /// </summary>
        public IEnumerable<MediaFile> FindMediaFiles(FileSystemInfo fsi)
        {
            var result = new List<MediaFile>();

            if (fsi is DirectoryInfo)
            {
                // if it is a directory then search for all subdirectories  
                var dirInfo = fsi as DirectoryInfo;

                Logger.PrintPush(LogLevel.DEBUG, $"Find in directory {dirInfo.FullName}");
                // for all files in current directory
                foreach (var file in dirInfo.GetFiles())
                {
                    result.AddRange(FindMediaFiles(file));
                }

                // for all sub directories in current directory
                foreach (var folder in dirInfo.GetDirectories())
                {
                    result.AddRange(FindMediaFiles(folder));
                }
                Logger.PrintPop();
            }
            else
            {
                // Arrived at a file, so load it by its type
                var fileInfo = fsi as FileInfo;

                Logger.PrintPush(LogLevel.DEBUG, $"load file {fileInfo.FullName}");

                switch (MediaPlayerUtils.ChecKFileType(fileInfo.FullName))
                {
                    case MediaFileTypeEnum.MP3:
                        result.Add(MediaPlayerUtils.DetectMP3File(fileInfo, Logger));
                        break;
                    case MediaFileTypeEnum.WMA:
                        result.Add(MediaPlayerUtils.DetectWMAFile(fileInfo, Logger));
                        break;
                    case MediaFileTypeEnum.PLAYLIST:
                        var plFiles = MediaPlayerUtils.LoadPlayList(fileInfo, Logger);
                        result.AddRange(plFiles.PlayMediaList);
                        break;
                    default:
                        break;
                }
                Logger.PrintPop();
            }

            return result;
        }
        private IEnumerable<MediaFile> FindNotExistedFiles(IEnumerable<MediaFile> newFiles, IEnumerable<MediaFile> currentFiles)
        {
            // ToList fixes the result before the caller starts adding to currentFiles, so the
            // filter and the returned count are not re-evaluated against the grown list. A path
            // found twice in the new files, e.g. a folder and a file in it, is added once.
            return newFiles.DistinctBy(x => x.File.FullName).Where(x => (currentFiles.Any(y => (x.File.FullName == y.File.FullName)) == false))
                .ToList();
        }

        private void AddMedia()
        {
            // FilterIndex is 1-based, so the MP3 filter is preselected; only MP3 and WMA files can
            // be picked.
            var ofd = new OpenFileDialog()
            {
                Multiselect = true,
                FilterIndex = 1,
                Filter = "MP3 Files (*.mp3)|*.mp3|Windows Media Audio (*.wma)|*.wma"
            };

            bool? result = ofd.ShowDialog();

            // ShowDialog returns a nullable bool; only an explicit true adds the files, while
            // cancelling or closing adds nothing.
            if ((result == true))
            {
                AddPlayList(ofd.FileNames);
            }
        }
        private void RemoveSelected()
        {
            // ToList takes a snapshot first, since removing from the collection while still
            // enumerating a Where query over it would throw.
            var removeList = EditPlayList.PlayMediaList.Where(x => (x.IsSelected)).ToList();
            foreach (var rItem in removeList)
            {
                this.EditPlayList.PlayMediaList.Remove(rItem);
            }
            UpdateUI();
        }
        private void RemoveAll()
        {
            // The list is cleared only after the user confirms with OK; Cancel leaves it
            // unchanged.
            var msgResult = MessageBox.Show("Remove all items in list?", "Remove All", MessageBoxButton.OKCancel, MessageBoxImage.Warning);
            if (msgResult == MessageBoxResult.OK)
            {
                EditPlayList.PlayMediaList.Clear();
                UpdateUI();
            }
        }

        #endregion

        /// <summary>
        /// Refreshes only the remove commands, whose CanExecute depends on the item count;
        /// AddCommand is always enabled.
        /// </summary>
        private void UpdateUI()
        {
            RemoveSelectedCommand?.RaiseCanExecuteChanged();
            RemoveAllCommand?.RaiseCanExecuteChanged();
        }

        public PlayListWindowViewModel()
        {
            // Starts with a logger created by type name; callers can replace it through the Logger
            // property.
            Logger = LoggerFactory.CreateLogger("clUtils.log.NullLogger");

            AddCommand = new RelayCommand(
                (x) => { return true; },
                (x) => { AddMedia(); });
            // Both remove commands are enabled only while the list has items, and their tests read
            // EditPlayList, which must already be set when the view queries them.
            RemoveSelectedCommand = new RelayCommand(
                (x) => { return (0 < EditPlayList.PlayMediaList.Count); },
                (x) => { RemoveSelected(); });
            RemoveAllCommand = new RelayCommand(
                (x) => { return (0 < EditPlayList.PlayMediaList.Count); },
                (x) => { RemoveAll(); });
        }
    }
}
