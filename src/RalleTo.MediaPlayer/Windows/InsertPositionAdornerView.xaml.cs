/*
 * Visual content that the insert-position adorner arranges over the target list item.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace RalleTo.MediaPlayer.Windows {
    public partial class InsertPositionAdornerView : UserControl {
        public InsertPositionAdornerView( ) 
        {
            InitializeComponent( );
        }
    }
}
