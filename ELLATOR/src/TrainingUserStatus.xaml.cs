/*
 * Keeps the order of the training-value tiles in spValues in step with the shared ValueOrder list
 * of keys. Users reorder tiles through move-left and move-right events or by drag and drop, where
 * emptyBorder acts as a placeholder marking the drop slot. Each completed move writes the panel
 * order back to ValueOrder and notifies the full-screen window. loadValueOrder works the other
 * way, rebuilding the panel from ValueOrder, and postpones itself until the control is loaded.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace GARVATRO
{
	/// <summary>
	/// Interaction logic for TrainingUserStatus.xaml
	/// </summary>
	public partial class TrainingUserStatus : UserControl
	{
		public TrainingUserStatus()
		{
			this.InitializeComponent();

            this.Loaded += new RoutedEventHandler(TrainingUserStatus_Loaded);
			
		}

        void TrainingUserStatus_Loaded(object sender, RoutedEventArgs e)
        {
            // Completes a loadValueOrder call that arrived before the control was loaded.
            if (needLoadValueOrder)
                loadValueOrder();
        }





        bool needLoadValueOrder = false;
        public void loadValueOrder()
        {
            // A call made before Loaded only sets needLoadValueOrder, and the Loaded handler
            // replays it.
            if (!this.IsLoaded)
            {
                needLoadValueOrder = true;
                return;
            }

            // Counts every tile except the placeholder, whatever its Visibility. Reordering
            // happens only when ValueOrder has exactly that many keys; otherwise the panel is left
            // unchanged.
            int visibleCount = 0;            
            foreach (System.Windows.UIElement element in spValues.Children)
            {
                if (element is TrainingUserStatusItem && element != (UIElement)emptyBorder)
                    visibleCount++;
            }

            if (GARVATROModel.Instance.DataModel.TrainingValues.ValueOrder.Count == visibleCount)
            {
                List<TrainingUserStatusItem> itemsTemp = new List<TrainingUserStatusItem>();

                foreach (UIElement child in spValues.Children)
                {
                    if ((child is TrainingUserStatusItem) && (child != (UIElement)emptyBorder))
                        itemsTemp.Add(child as TrainingUserStatusItem);
                }


                // All tiles are removed first, leaving only the non-tile children, so the inserts
                // below place the tiles ahead of them.
                foreach (TrainingUserStatusItem item in itemsTemp)
                    spValues.Children.Remove(item);

                // Walks the keys from last to first and inserts each matching tile at index 0.
                // With ValueOrder [A, B, C], C goes in first, then B in front of it, then A,
                // giving A, B, C. A tile whose Key is not in ValueOrder is not put back.
                for (int i = GARVATROModel.Instance.DataModel.TrainingValues.ValueOrder.Count - 1; i >= 0; i--)
                {
                    foreach (TrainingUserStatusItem item in itemsTemp)
                    {
                        if ((item.DataContext as DataModel.TrainingValue).Key == GARVATROModel.Instance.DataModel.TrainingValues.ValueOrder[i])
                            spValues.Children.Insert(0, item);
                    }
                }
            }
            
        }

        public void saveValueOrder()
        {
            // The list is rebuilt from scratch in panel order. The full-screen window is told to
            // reload only after the list is complete.
            GARVATROModel.Instance.DataModel.TrainingValues.ValueOrder.Clear();
            for (int i = 0; i < spValues.Children.Count; i++)
            {
                if (spValues.Children[i] is TrainingUserStatusItem)
                {
                    TrainingUserStatusItem item = spValues.Children[i] as TrainingUserStatusItem;
                    DataModel.TrainingValue value = item.DataContext as DataModel.TrainingValue;
                    GARVATROModel.Instance.DataModel.TrainingValues.ValueOrder.Add(value.Key);
                }
            }
            GARVATROModel.Instance.FullScreenWindow.ReloadUserStatusValueOrder();
        }


        private void TrainingUserStatusItem_MoveLeft(object sender, EventArgs e)
        {
            if ((sender != null) && (sender is TrainingUserStatusItem))
            {
                TrainingUserStatusItem item = (TrainingUserStatusItem)sender;
                int itemIndex = -1;
                int leftVisibleIndex = -1;


                // Scans up to the moved tile and remembers the last visible tile before it, so
                // collapsed tiles are jumped over. With [A visible, B collapsed, C], moving C
                // gives leftVisibleIndex 0 and the result C, A, B.
                for (int i = 0; i < spValues.Children.Count; i++)
                {
                    if (spValues.Children[i] is TrainingUserStatusItem)
                    {                        
                        TrainingUserStatusItem escapedItem = (TrainingUserStatusItem)spValues.Children[i];
                        if (escapedItem == item)
                        {
                            itemIndex = i;
                            break;
                        }
                        else
                        {
                            if (escapedItem.Visibility == Visibility.Visible)
                                leftVisibleIndex = i;
                        }
                    }
                }

                if ((itemIndex > 0) && (leftVisibleIndex > -1))
                {
                    spValues.Children.Remove(item);
                    spValues.Children.Insert(leftVisibleIndex, item);
                }

                // Saves even when nothing moved, as happens for the first visible tile.
                saveValueOrder();
            }
        }

        private void TrainingUserStatusItem_MoveRight(object sender, EventArgs e)
        {
            if ((sender != null) && (sender is TrainingUserStatusItem))
            {
                TrainingUserStatusItem item = (TrainingUserStatusItem)sender;
                int itemIndex = -1;
                int rightVisibleIndex = -1;


                for (int i = 0; i < spValues.Children.Count; i++)
                {
                    if (spValues.Children[i] is TrainingUserStatusItem)
                    {
                        TrainingUserStatusItem escapedItem = (TrainingUserStatusItem)spValues.Children[i];
                        if (escapedItem == item)
                        {
                            itemIndex = i;
                        }
                        else
                        {
                            if ((itemIndex > -1) && (escapedItem.Visibility == Visibility.Visible))
                            {
                                rightVisibleIndex = i;
                                break;
                            }
                        }
                    }
                }

                if ((itemIndex > -1) && (rightVisibleIndex > -1))
                {
                    // Removing the tile first shifts later indices down by one, so inserting at
                    // rightVisibleIndex lands it just after its visible neighbour. For example,
                    // [A, B collapsed, C] with A moved gives B, C, A.
                    spValues.Children.Remove(item);
                    spValues.Children.Insert(rightVisibleIndex, item);
                }

                saveValueOrder();
            }
        }

        private void DragSource_DragCancel(object sender, Infragistics.DragDrop.DragDropEventArgs e)
        {            
            // Only hides the placeholder. It stays in the panel until the next drag repositions
            // it.
            emptyBorder.Visibility = Visibility.Collapsed;
        }

        private void DragSource_DragStart(object sender, Infragistics.DragDrop.DragDropStartEventArgs e)
        {
            TrainingUserStatusItem tusiSource = e.DragSource as TrainingUserStatusItem;
            for (int i = 0; i < spValues.Children.Count; i++)
            {
                if ((spValues.Children[i] is TrainingUserStatusItem) && (spValues.Children[i] as TrainingUserStatusItem) == tusiSource)
                {
                    // The placeholder is moved into the source tile's slot and shown, marking
                    // where the tile came from.
                    dragStartIndex = i;
                    emptyBorder.Visibility = Visibility.Visible;
                    spValues.Children.Remove(emptyBorder);
                    spValues.Children.Insert(i, emptyBorder);
                    break;
                }
            }
        }
        int dragStartIndex = 0;

        private void DragSource_DragOver(object sender, Infragistics.DragDrop.DragDropMoveEventArgs e)
        {
            // The placeholder is hidden first, so hovering over anything that is not a tile in
            // spValues leaves no visible drop slot.
            emptyBorder.Visibility = Visibility.Collapsed;
            TrainingUserStatusItem tusiSource = e.DragSource as TrainingUserStatusItem;
            TrainingUserStatusItem tusiTarget = e.DropTarget as TrainingUserStatusItem;
            System.Windows.Point p = e.GetPosition(spValues);

            for (int i = 0; i < spValues.Children.Count; i++)
            {
                if ((spValues.Children[i] is TrainingUserStatusItem) && (spValues.Children[i] as TrainingUserStatusItem) == tusiTarget)
                {
                    emptyBorder.Visibility = Visibility.Visible;
                    spValues.Children.Remove(emptyBorder);
                    // The index was found before the placeholder was removed. If the placeholder
                    // sat earlier in the panel, it ends up just after the target; otherwise it
                    // ends up just before it.
                    spValues.Children.Insert(i, emptyBorder);
                    break;
                }
            }
        }

        private void SearchResults_Drop(object sender, Infragistics.DragDrop.DropEventArgs e)
        {
            emptyBorder.Visibility = Visibility.Collapsed;
            TrainingUserStatusItem tusiSource = e.DragSource as TrainingUserStatusItem;
            TrainingUserStatusItem tusiTarget = e.DropTarget as TrainingUserStatusItem;
            System.Windows.Point p = e.GetPosition(spValues);


            
            // The placeholder's position is the drop slot. With [S, A, E, B] or [A, E, B, S],
            // removing S, inserting it at E's index and then removing E gives A, S, B either way.
            // If the placeholder is not in the panel, nothing moves and nothing is saved.
            for (int i = 0; i < spValues.Children.Count; i++)
            {
                if ((spValues.Children[i] is TrainingUserStatusItem) && (spValues.Children[i] as TrainingUserStatusItem) == emptyBorder)
                {
                    spValues.Children.Remove(tusiSource);
                    spValues.Children.Insert(i, tusiSource);
                    spValues.Children.Remove(emptyBorder);                    
                    saveValueOrder();
                    break;
                }
            }
        }


    }
}
