/*
 * Holds one media item's title, author, optional artwork, file location and a selection flag as
 * plain settable properties.
 */
using System.IO;
using System.Windows.Media.Imaging;

namespace RalleTo.MediaPlayer.MediaPlayer
{
    /// <summary>
    /// メディアファイルを扱うクラス
    /// </summary>
    public class MediaFile
    {
        public string Title { get; set; }

        public string Author { get; set; }

        public BitmapImage? Artwork { get; set; }

        public FileInfo File { get; set; }

        public bool IsSelected { get; set; }
    }    
}
