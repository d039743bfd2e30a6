/*
 * Reorders the full-screen tiles in spValues to match the shared ValueOrder keys. A call made
 * before the control is loaded is postponed until the Loaded event.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace GARVATRO
{
	/// <summary>
	/// Interaction logic for TrainingUserStatusFullscreen.xaml
	/// </summary>
	public partial class TrainingUserStatusFullscreen : UserControl
	{
		public TrainingUserStatusFullscreen()
		{
			this.InitializeComponent();

            this.Loaded += new RoutedEventHandler(TrainingUserStatusFullscreen_Loaded);
			
		}

        void TrainingUserStatusFullscreen_Loaded(object sender, RoutedEventArgs e)
        {
            if (needLoadValueOrder)
                loadValueOrder();
        }





        bool needLoadValueOrder = false;
        public void loadValueOrder()
        {
            // An early call only sets needLoadValueOrder, and the Loaded handler replays it.
            if (!this.IsLoaded)
            {
                needLoadValueOrder = true;
                return;
            }

            // Counts every full-screen tile; there is no placeholder to exclude here. The reorder
            // runs only when ValueOrder has exactly as many keys as there are tiles.
            int visibleCount = 0;            
            foreach (System.Windows.UIElement element in spValues.Children)
            {
                if (element is TrainingUserStatusItemFullscreen)
                    visibleCount++;
            }

            if (GARVATROModel.Instance.DataModel.TrainingValues.ValueOrder.Count == visibleCount)
            {
                List<TrainingUserStatusItemFullscreen> itemsTemp = new List<TrainingUserStatusItemFullscreen>();

                foreach (UIElement child in spValues.Children)
                {
                    if (child is TrainingUserStatusItemFullscreen)
                        itemsTemp.Add(child as TrainingUserStatusItemFullscreen);
                }


                foreach (TrainingUserStatusItemFullscreen item in itemsTemp)
                    spValues.Children.Remove(item);

                // Inserting at index 0 from the last key backwards leaves the tiles in ValueOrder
                // order, ahead of any other children. Tiles whose Key is missing from ValueOrder
                // are not re-added.
                for (int i = GARVATROModel.Instance.DataModel.TrainingValues.ValueOrder.Count - 1; i >= 0; i--)
                {
                    foreach (TrainingUserStatusItemFullscreen item in itemsTemp)
                    {
                        if ((item.DataContext as DataModel.TrainingValue).Key == GARVATROModel.Instance.DataModel.TrainingValues.ValueOrder[i])
                            spValues.Children.Insert(0, item);
                    }
                }
            }
            
        }

        
    }
}
