/*
 * Checks how the play list editor reorders tracks on a drop: each case builds a fresh five-track
 * list A to E, picks the dragged tracks from that same list, calls MovePlayList with a drop index,
 * and compares the resulting title order as one string.
 */
using System.IO;
using System.Linq;
using RalleTo.MediaPlayer.MediaPlayer;
using RalleTo.MediaPlayer.VM;
using Xunit;

namespace RalleToTests
{
    public class MediaPlayerTests
    {
        private static PlayListWindowViewModel Editor(params string[] titles)
        {
            var list = new PlayList();
            foreach (var title in titles)
            {
                list.PlayMediaList.Add(new MediaFile { Title = title, File = new FileInfo(Path.Combine(Path.GetTempPath(), title + ".mp3")) });
            }
            return new PlayListWindowViewModel { EditPlayList = list };
        }

        private static string Move(string[] moved, int position)
        {
            var editor = Editor("A", "B", "C", "D", "E");
            // The dialog hands over the selected items of the same list, in list order.
            var selected = editor.EditPlayList.PlayMediaList.Where(m => moved.Contains(m.Title)).ToArray();
            editor.MovePlayList(selected, position);
            return string.Concat(editor.EditPlayList.PlayMediaList.Select(m => m.Title));
        }

        [Fact]
        public void DraggedItemsLandBeforeTheItemDroppedOn()
        {
            // The index counts in the list as it was before the move: A dropped on index 3 (D)
            // gives B C A D E.
            Assert.Equal("BCADE", Move(new[] { "A" }, 3));
            Assert.Equal("ADBCE", Move(new[] { "D" }, 1));
            Assert.Equal("CABDE", Move(new[] { "C" }, 0));
            Assert.Equal("ACBDE", Move(new[] { "B", "D" }, 4));
            Assert.Equal("BDACE", Move(new[] { "B", "D" }, 0));
            // An index of -1, or one past the end as 9 is here, puts the dragged tracks last and
            // keeps their order.
            Assert.Equal("ACEBD", Move(new[] { "B", "D" }, -1));
            Assert.Equal("BCDEA", Move(new[] { "A" }, 9));
            // Dropping onto one of the dragged tracks leaves the list unchanged.
            Assert.Equal("ABCDE", Move(new[] { "B" }, 1));
            Assert.Equal("ABCDE", Move(new[] { "B", "C" }, 2));
        }
    }
}
