/*
 * Dialog for editing a playlist. Files dragged in from outside are inserted at the item under the
 * pointer, and selected items dragged within the list are moved there, while an adorner line marks
 * the target item. A left press on an item records a start point, and moving far enough from it
 * starts a drag carrying the ListViewItem. Drop then uses the selection captured when that drag
 * started. OK and Cancel set DialogResult, which the tile reads to decide whether to keep the
 * edited list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using RalleTo.Controllers;
using RalleTo.MediaPlayer.VM;
using RalleTo.MediaPlayer.MediaPlayer;
using RalleTo.MediaPlayer.Utils;
using RalleTo.Utils;

using clUtils.log;

namespace RalleTo.MediaPlayer.Windows {
    public partial class PlayListWindow : Window {
        /// <summary>
        /// The insert line currently shown, or null; ShowAdorner and HideAdorner keep at most one
        /// attached.
        /// </summary>
        private InsertPositionAdorner _insertAdorner;

        /// <summary>
        /// Selected media captured when a drag starts here, read by Drop to know what to move, then
        /// cleared.
        /// </summary>
        private IEnumerable<MediaFile> _selectedItems;

        /// <summary>
        /// Pointer position of a left press on an item, in list coordinates; null means no drag can
        /// start.
        /// </summary>
        private Point? _dragStartPosition;

        public PlayListWindow() {
            InitializeComponent();
        }

        private void playMediaList_DragEnter(object sender, DragEventArgs e) {
            // Moves within the list show the line over the item under the pointer. Other sources
            // show it only for accepted files over a media item. Anywhere else no line is shown.
            var listViewItem = GetListViewItem( playMediaList , e.GetPosition( playMediaList ) );

            // && binds tighter than ||, so an internal move needs only an item, while a file drop
            // also needs accepted files and a MediaFile item.
            if(listViewItem != null && (e.Data.GetDataPresent( typeof( ListViewItem ) ) || IsDropTargetItem( e ) && listViewItem.DataContext is MediaFile)) {
                ShowAdorner( listViewItem );
            } else {
                HideAdorner();
            }
        }

        private void playMediaList_DragOver(object sender, DragEventArgs e) {
            // The line follows the pointer from item to item.
            playMediaList_DragEnter( sender, e );
            if( e.Data.GetDataPresent( DataFormats.FileDrop ) ) {
                // A single path of a type that is not accepted makes the whole drop show as
                // refused.
                e.Effects = IsDropTargetItem( e ) ? DragDropEffects.Copy : DragDropEffects.None;

                e.Handled = true;
            } else if(e.Data.GetDataPresent( typeof( ListViewItem ) ) ) {
                // Copy matches the only effect that DoDragDrop allows for internal moves, so the
                // drag is not shown as refused.
                e.Effects = DragDropEffects.Copy;
                e.Handled = true;
            }
        }

        private void playMediaList_Drop(object sender, DragEventArgs e) {
            // The line is removed first, so it is gone even when the drop is rejected below.
            HideAdorner();

            if(e.Data.GetDataPresent(DataFormats.FileDrop)) {
                // A FileDrop payload is read as an array of paths; any other shape is ignored.
                var droppedFilePath = e.Data.GetData( DataFormats.FileDrop ) as string[];
                if(droppedFilePath != null) {
                    var filePathType = MediaPlayerUtils.CheckFileTypes( droppedFilePath );

                    // Same test as IsDropTargetItem: one OTHER path rejects the entire drop, so
                    // nothing is partly inserted.
                    if(filePathType.Contains( MediaFileTypeEnum.OTHER )) {
                        return;
                    }

                    (DataContext as PlayListWindowViewModel).InsertPlayList(droppedFilePath, GetListViewItemIndex( playMediaList, e.GetPosition( playMediaList ) ));
                }
            } else if(e.Data.GetDataPresent( typeof( ListViewItem ) ) ) {
                // A drop below the last item or on empty space gives -1, which is passed on to the
                // view model unchanged.
                var dropPosition = GetListViewItemIndex( playMediaList, e.GetPosition( playMediaList ) );

                // _selectedItems is only set by a drag started in this window; a ListViewItem
                // payload from elsewhere finds it null and moves nothing.
                if(_selectedItems != null && 0 < _selectedItems.Count()) {
                    (DataContext as PlayListWindowViewModel).MovePlayList(_selectedItems, dropPosition);
                }
                _selectedItems = null;
                _dragStartPosition = null;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e) {
            // A true DialogResult is what btnEditPlaylist_Click checks before adopting the edited
            // list.
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            DialogResult = false;
            Close();
        }

        private void playMediaList_DragLeave(object sender, DragEventArgs e) {
            // Leaving the list removes the line so it doesn't stay over the last item reached.
            HideAdorner();
        }

        /// <summary>
        /// Hit-tests the point, then walks up the visual tree from the element hit to the first
        /// enclosing ListViewItem; returns null when nothing is hit or the point is on empty list
        /// space.
        /// </summary>
        public static ListViewItem GetListViewItem(ListView parent, Point position) {
            var hitTestResult = VisualTreeHelper.HitTest( parent, position );
            if ( hitTestResult is null) {
                return ( null );
            }

            for(var visual = hitTestResult.VisualHit ; visual != null ; visual = VisualTreeHelper.GetParent( visual)) {
                if( visual is ListViewItem) {
                    return ( visual as ListViewItem );
                }
            }

            return ( null );
        }

        public static int GetListViewItemIndex(ListView parent, Point position) {
            var hitListViewItem = GetListViewItem( parent, position );
            if( hitListViewItem is null ) {
                return ( -1 );
            }

            // The item's Content is its bound entry, so IndexOf maps it back to a position in
            // Items.
            return parent.Items.IndexOf( hitListViewItem.Content );
        }

        private void ShowAdorner(ListViewItem dropPositionItem) {
            // The line on the item before is detached first, so only one line is shown.
            if(_insertAdorner != null && _insertAdorner.AdornedElement == dropPositionItem) {
                return;
            }
            HideAdorner();
            _insertAdorner = new InsertPositionAdorner( dropPositionItem );
        }

        private void HideAdorner() {
            if(_insertAdorner != null) {
                _insertAdorner.Detach();
                _insertAdorner = null;
            }
        }

        /// <summary>
        /// True only for a FileDrop whose paths include no OTHER type; non-file data returns false.
        /// </summary>
        private bool IsDropTargetItem(DragEventArgs e) {
            var droppedFilePath = e.Data.GetData( DataFormats.FileDrop ) as string[];
            if(droppedFilePath != null) {
                var filePathType = MediaPlayerUtils.CheckFileTypes( droppedFilePath );

                if(filePathType.Contains( MediaFileTypeEnum.OTHER )) {
                    return false;
                }
                return ( true );
            }

            return ( false );
        }

        private void playMediaList_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
        }

        private void playMediaList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            var index = GetListViewItemIndex(playMediaList, e.GetPosition( playMediaList ));

            // A press outside every item records nothing, so dragging from empty space never
            // starts a drag.
            if(0 <= index) {
                _dragStartPosition = e.GetPosition( playMediaList );
            } 
        }

        private void playMediaList_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            // A plain click ends here, so later moves with no press cannot start a drag.
            _dragStartPosition = null;
        }

        private void playMediaList_PreviewMouseMove(object sender, MouseEventArgs e) {
            // A press whose release was not seen (a drag cancelled or dropped elsewhere) starts no
            // drag once the button is up.
            if(_dragStartPosition != null && e.LeftButton == MouseButtonState.Pressed) {
                var dragEndPosition = e.GetPosition( playMediaList );

                // Distance is |dx|+|dy|: a move from (10,10) to (15,14) gives 5+4=9, which exceeds
                // 8 and starts the drag, while (14,14) gives 8 and does not.
                if(8 < GetMoveDirection(_dragStartPosition.Value, dragEndPosition)) {
                    var viewModel = DataContext as PlayListWindowViewModel;

                    // ToArray fixes the selection before DoDragDrop blocks, so Drop moves the
                    // items that were selected when the drag began.
                    _selectedItems = viewModel.EditPlayList.PlayMediaList.Where( x => { return x.IsSelected; } ).ToArray();

                    // Uses the current pointer position; if it lies over no item, no drag starts
                    // and the start point stays set, so the next move tries again.
                    var dragSourceItem = GetListViewItem( playMediaList, e.GetPosition( playMediaList ) );

                    if(dragSourceItem != null) {
                        // DoDragDrop blocks until the drag ends, so the drag state is reset here
                        // too: a cancelled drag or a drop outside the list never reaches Drop.
                        var data = DragDrop.DoDragDrop( playMediaList, dragSourceItem, DragDropEffects.Copy );
                        _dragStartPosition = null;
                    }
                }
            }
     
        }

        private double GetMoveDirection(Point p1, Point p2) {
            // Adds the horizontal and vertical distances, so a diagonal move counts both axes.
            return ( Math.Abs( p1.X - p2.X ) + Math.Abs( p1.Y - p2.Y ) );
        }
    }
}
