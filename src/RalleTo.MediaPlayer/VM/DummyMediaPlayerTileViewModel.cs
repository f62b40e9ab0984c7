/*
 * View model that starts with a one-item sample playlist and its current index at 0, so the tile's
 * bound labels have something to display.
 */
using RalleTo.Controllers;
using RalleTo.MediaPlayer.MediaPlayer;
using RalleTo.MediaPlayer.Utils;

namespace RalleTo.MediaPlayer.VM {
    public class DummyMediaPlayerTileViewModel : MediaPlayerTileViewModel {
        public DummyMediaPlayerTileViewModel() {
            this.CurrentPlayList = new PlayList();
            this.CurrentPlayList.PlayMediaList.Add( new MediaFile() { Title = "Sample Media" , Author = "Sample Author" } );

            this.CurrentMediaIndex = 0;
        }
    }
}
