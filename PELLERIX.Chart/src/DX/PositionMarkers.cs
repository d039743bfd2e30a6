/*
 * Keeps a list of marker items that belong to one chart series and turns each item's image stream
 * into a Direct2D bitmap. Changes to the collection attach items to the owning PositionMarkers
 * series or detach them, then ask that series to refresh. An item raises its MarkerBitmapChanged
 * flag when it is attached, when its stream changes, or when the series itself is attached. The
 * series' OnUpdate later rebuilds the bitmap for each flagged item on the current render context.
 * Detaching or disposing an item releases its bitmap, and disposing an item also closes its
 * stream.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PELLERIX.Chart.DX.Model.Scene2D;

using SharpDX.Direct3D11;
using PELLERIX.Chart.DX.Model.Scene2D.Chart;
using PELLERIX.Chart.DX.Extensions;
using System.IO;
using System.Windows.Input;
using WIC = SharpDX.WIC;
using D2D = SharpDX.Direct2D1;
using System.Collections.Specialized;
using Orientation = System.Windows.Controls.Orientation;

namespace PELLERIX.Chart.DX
{
   /// <summary>
   /// Data item of the position markers.
   /// </summary>
   public class PositionMarkersItem : FrameworkElement, IDisposable
   {
      /// <summary>
      /// Dependency property. Current Position of marker. The position is in units of relative serie data.
      /// </summary>
      public static readonly DependencyProperty PositionProperty = DependencyProperty.Register("Position", typeof(double), typeof(PositionMarkersItem),
          new PropertyMetadata(0.0, (o,e) =>
          {
             // WPF calls this only when the value really changes, so setting Position to 5.0 twice
             // raises the flag once. Code and bindings raise it too, not only user input, and
             // nothing here redraws.
             var sn = (o as PositionMarkersItem);
             sn.PositionHasChanged = true;
          }));

      /// <summary>
      /// Current Position of marker. The position is in units of relative serie data.
      /// </summary>
      public double Position
      {
         get { return (double)GetValue(PositionProperty); }
         set { SetValue(PositionProperty, value); }
      }

      /// <summary>
      /// Dependency property. Is set to true when position was changed interactively by user.
      /// </summary>
      public static readonly DependencyProperty PositionHasChangedProperty = DependencyProperty.Register("PositionHasChanged", typeof(bool), typeof(PositionMarkersItem),
          new PropertyMetadata(false, (o,e) =>
          {
          }));
      /// <summary>
      /// Is set to true when position was changed interactively by user.
      /// </summary>
      public bool PositionHasChanged
      {
         get { return (bool)GetValue(PositionHasChangedProperty); }
         set { SetValue(PositionHasChangedProperty, value); }
      }


      /// <summary>
      /// Dependency property. The caption of this position marker.
      /// </summary>
      public static readonly DependencyProperty CaptionProperty = DependencyProperty.Register("Caption", typeof(string), typeof(PositionMarkersItem),
             new PropertyMetadata(""));
      /// <summary>
      /// The caption of this position marker.
      /// </summary>
      public string Caption
      {
         get { return (string)GetValue(CaptionProperty); }
         set { SetValue(CaptionProperty, value); }
      }
      /// <summary>
      /// Starts as true so the first OnUpdate of the parent series builds the bitmap, even if the
      /// stream was set before the item was attached.
      /// </summary>
      internal bool MarkerBitmapChanged = true;

      /// <summary>
      /// Dependency property. The image stream to be used for marker bitmap.
      /// </summary>
      public static readonly DependencyProperty MarkerImageStreamProperty = DependencyProperty.Register("MarkerImageStream", typeof(Stream), typeof(PositionMarkersItem),
            new PropertyMetadata(null, (o, e) =>
            {
               (o as PositionMarkersItem).MarkerBitmapChanged = true;
               (o as PositionMarkersItem).DoAutoRefresh();
            }));
      /// <summary>
      /// The image stream to be used for marker bitmap.
      /// </summary>
      public Stream MarkerImageStream
      {
         get { return (Stream)GetValue(MarkerImageStreamProperty); }
         set { SetValue(MarkerImageStreamProperty, value); }
      }

      /// <summary>
      /// Owned by this item but created on the parent's render context in PositionMarkers.OnUpdate.
      /// Detach releases it, and OnUpdate releases it when rebuilding.
      /// </summary>
      internal D2D.Bitmap MarkerBitmap;

      internal PositionMarkers ParentSeries;

      public PositionMarkersItem() { }
      /// <summary>
      /// Setting the stream to null runs the property callback while ParentSeries is still set, so
      /// the parent refreshes before Detach clears the link and releases the bitmap.
      /// </summary>
      public void Dispose()
      {
         if (this.MarkerImageStream!=null)
         {
            this.MarkerImageStream.Dispose();
            this.MarkerImageStream = null;
         }

         this.Detach();
      }

      /// <summary>
      /// Raising the flag makes the new parent build a fresh bitmap on its own device context at
      /// its next update.
      /// </summary>
      internal void AttachTo(PositionMarkers pm)
      {
         this.ParentSeries = pm;
         this.MarkerBitmapChanged = true;
      }

      /// <summary>
      /// Only the bitmap is released here; the stream is kept, so a later AttachTo can rebuild the
      /// bitmap from it.
      /// </summary>
      internal void Detach()
      {
         this.ParentSeries = null;
         if (this.MarkerBitmap!=null)
         {
            this.MarkerBitmap.Dispose();
            this.MarkerBitmap = null;
         }
      }

      internal void DoAutoRefresh()
      {
         if (this.ParentSeries != null)
         {
            this.ParentSeries.DoAutoRefresh();
         }
      }
   }

    /// <summary>
    /// Collection class for position markers that do detection for parent series on Add/Remove operation.
    /// </summary>
   public class PositionMarkersItemCollection : System.Collections.ObjectModel.ObservableCollection<PositionMarkersItem>
    {
        private PositionMarkers _parent;
        internal PositionMarkersItemCollection(PositionMarkers p)
        {
            _parent = p;
            this.CollectionChanged += PositionMarkersCollection_CollectionChanged;
        }

        private void PositionMarkersCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Only PositionMarkers constructs this collection, and it passes itself, so every
            // change is routed to that series.
            if (_parent != null)
            {
                switch (e.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                       foreach(PositionMarkersItem v in e.NewItems)
                       {
                          v.AttachTo(this._parent);
                       }
                       break;
                    case NotifyCollectionChangedAction.Remove:
                       foreach(PositionMarkersItem v in e.OldItems)
                       {
                          v.Detach();
                       }
                        break;

                    // Old items are detached before new ones are attached, so a bitmap of a
                    // replaced item is released before its successor is flagged for loading.
                    case NotifyCollectionChangedAction.Replace:
                       foreach(PositionMarkersItem v in e.OldItems)
                       {
                          v.Detach();
                       }
                       foreach(PositionMarkersItem v in e.NewItems)
                       {
                          v.AttachTo(this._parent);
                       }
                       break;

                    // Move and Reset change no ownership here; Reset is handled by the Clear
                    // below, which disposes, and so detaches, the items before the base class
                    // raises it.
                    case NotifyCollectionChangedAction.Move:
                        break;
                    case NotifyCollectionChangedAction.Reset:
                        break;
                }
                // Runs after every action, including Move and Reset, so the parent redraws after
                // any change to the list.
                _parent.DoAutoRefresh();
            }

        }

      /// <summary>
      /// Disposes and removes all position markers from collection (hides default collection implementation).
      /// </summary>
      public new void Clear()
      {
         // Each item is disposed before removal: its stream is closed and its bitmap released.
         // With three items that have streams, the parent is refreshed five times: once per item,
         // once by the Reset handler, and once below. Because this method hides Clear instead of
         // overriding it, a call made through an ObservableCollection or interface reference
         // reaches the base Clear and skips disposal.
         foreach(PositionMarkersItem v in this.Items)
         {
            v.Dispose();
         }
         base.Clear();
         if (this._parent!= null)
         {
            this._parent.DoAutoRefresh();
         }
      }
   }

   /// <summary>
   /// PositionMarkers is a chart element that could display multiple position markers that are related to another serie (or chart).
   /// </summary>
   public class PositionMarkers : Series
   {
      private bool disposedValue;
      PositionMarkersItemCollection _markers;
      public PositionMarkers() : base()
      {
         // Handing this to the collection is what lets items added through Markers find their
         // parent.
         _markers = new PositionMarkersItemCollection(this);
      }

      protected override void Dispose(bool disposing)
      {
         if (!disposedValue)
         {
            // Clearing through the typed field calls the disposing Clear, so every item's stream
            // and bitmap is released with the series.
            _markers.Clear();
            base.Dispose(disposing);
         }
      }

      /// <summary>
      /// Multiple position markers collection.
      /// </summary>
      public PositionMarkersItemCollection Markers
      {
         get
         {
            return this._markers;
         }
      }

      #region OnCreateSceneNode
      protected override PELLERIX.Chart.DX.Model.Scene2D.SceneNode2D OnCreateSceneNode()
      {
         return new PositionMarkersSceneNode2D(this);
      }

      /// <summary>
      /// Null until the base class has created a scene node, or if that node is not a
      /// PositionMarkersSceneNode2D.
      /// </summary>
      private PositionMarkersSceneNode2D MarkerSceneNode { get { return this.SceneNode as PositionMarkersSceneNode2D; } }
      #endregion OnCreateSceneNode
      /// <summary>
      /// Dependency property. The serie (displayed on chart) this position marker is relative to.
      /// </summary>
      public static readonly DependencyProperty RelativeSeriesProperty = DependencyProperty.Register("RelativeSeries", typeof(Series), typeof(PositionMarkers),
          new PropertyMetadata(null, (o,e)=>
          {
             (o as PositionMarkers).MarkerSceneNode.RelativeSeries = (Series)e.NewValue;
          }));

      /// <summary>
      /// The serie (displayed on chart) this position marker is relative to.
      /// </summary>
      public Series RelativeSeries
       {
         get { return (Series)GetValue(RelativeSeriesProperty); }
         set { SetValue(RelativeSeriesProperty, value); }
      }

      /// <summary>
      /// Dependency property. The orientation of position markers.
      /// </summary>
      public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(PositionMarkers),
          new PropertyMetadata(Orientation.Horizontal, (o,e)=>
          {
             (o as PositionMarkers).MarkerSceneNode.Orientation = ((Orientation)e.NewValue).ToD2DOrientation();
          }));
      /// <summary>
      /// The orientation of position markers.
      /// </summary>
      public Orientation Orientation
       {
         get { return (Orientation)GetValue(OrientationProperty); }
         set { SetValue(OrientationProperty, value); }
      }

      #region Event handling
      protected override void chartCanvas_MouseMove(object sender, MouseEventArgs e)
      {
      }

      protected override void chartCanvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
      {
      }

      protected override void chartCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
      {
      }

      protected override void chartCanvas_PreviewMouseMove(object sender, MouseEventArgs e)
      {
      }

      protected override void chartCanvas_MouseLeave(object sender, MouseEventArgs e)
      {
      }


      protected override void chartCanvas_KeyUp(object sender, KeyEventArgs e)
      {
      }

      protected override void chartCanvas_KeyDown(object sender, KeyEventArgs e)
      {
      }
      #endregion  Event handling
      public override void Remove()
      {
      }

      /// <summary>
      /// Assign scene node default values.
      /// </summary>
      protected override void AssignDefaultValuesToSceneNode(SceneNode2D node)
      {
         // Only the series-wide settings are copied to the node. The WPF orientation is converted
         // to the Direct2D form the node uses.
         base.AssignDefaultValuesToSceneNode(node);

         (node as PositionMarkersSceneNode2D).RelativeSeries = this.RelativeSeries;
         (node as PositionMarkersSceneNode2D).Orientation = this.Orientation.ToD2DOrientation();
      }

      /// <summary>
      /// A new attachment may bring a different device context, so every item is flagged to rebuild
      /// its bitmap at the next OnUpdate.
      /// </summary>
      protected override void OnAttached()
      {
         base.OnAttached();
         foreach(PositionMarkersItem v in this._markers)
         {
            v.MarkerBitmapChanged = true;
         }
      }
      /// <summary>
      /// Decodes only the first frame of the image and converts it to premultiplied 32-bit BGRA for
      /// Direct2D. The WIC decoder, frame and converter are disposed once the bitmap has been
      /// created from them. Override this to load images another way.
      /// </summary>
      protected virtual D2D.Bitmap OnLoadImage(RenderContext2D context, Stream stream)
      {
         D2D.Bitmap b = null;

         // Rewinding lets the same stream be decoded again after a re-attach. The stream must
         // therefore be seekable, because setting Position on a stream that is not throws.
         stream.Position = 0;

         using (var bitmapDecoder = new WIC.BitmapDecoder(context.DeviceResources.WICImgFactory, stream, WIC.DecodeOptions.CacheOnLoad))
         {
            using (var frameDecode = bitmapDecoder.GetFrame(0))
            {
               using (var converter = new WIC.FormatConverter(context.DeviceResources.WICImgFactory))
               {
                  converter.Initialize(frameDecode, WIC.PixelFormat.Format32bppPBGRA);
                  b = D2D.Bitmap1.FromWicBitmap(context.DeviceContext, converter);
               }
            }
         }
         return b;

      }

      /// <summary>
      /// Only flagged items are rebuilt, so an unchanged marker keeps its bitmap from one update to
      /// the next.
      /// </summary>
      protected override void OnUpdate(RenderContext2D context)
      {
         base.OnUpdate(context);
         foreach(var v in this._markers)
         {
            if (v.MarkerBitmapChanged)
            {

               // The old bitmap is released before loading, so a change of stream does not leave
               // the previous bitmap alive.
               SceneNode.RemoveAndDispose(ref v.MarkerBitmap);
               // An item whose stream was set to null ends with no bitmap. For example, after
               // Dispose nulls the stream, the next update releases the old bitmap and stores
               // null.
               v.MarkerBitmap = v.MarkerImageStream != null ? OnLoadImage(context, v.MarkerImageStream) : null;
               v.MarkerBitmapChanged = false;
            }
         }
      }
   }
}
