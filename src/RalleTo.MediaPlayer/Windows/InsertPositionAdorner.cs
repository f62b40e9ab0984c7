/*
 * Draws the drop-position line over a list item. The constructor finds the element's adorner
 * layer, adds one view as its only visual child and registers itself there, and Detach removes it
 * again.
 */
using System;
using System.Collections.Generic;

using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Documents;

namespace RalleTo.MediaPlayer.Windows {
    public class InsertPositionAdorner : Adorner{
        private AdornerLayer _layer;
        private InsertPositionAdornerView _adornerView;

        protected override int VisualChildrenCount {
            get { return 1; }
        }

        protected override Size ArrangeOverride(Size finalSize) {
            // The view is given the adorner's whole final size, so it covers the adorned item.
            _adornerView.Arrange( new Rect(finalSize));

            return finalSize;
        }

        protected override Visual GetVisualChild(int index) {
            // Only index 0 is valid, since the child count is fixed at 1.
            if(VisualChildrenCount <= index) {
                throw new System.IndexOutOfRangeException();
            }

            return _adornerView;
        }

        public void Detach() {
            _layer.Remove(this);
        }

        public InsertPositionAdorner(UIElement parent) : base( parent ) {
            _layer = AdornerLayer.GetAdornerLayer(parent);

            _adornerView = new InsertPositionAdornerView( );
            AddVisualChild(_adornerView);

            // An element with no adorner layer above it gets null here, and the adorner is then
            // never shown.
            if( _layer != null ) {
                _layer.Add(this);
            }
        }
    }
}
