/*
 * Shows one training value as a card. Its close button hides the value through a settings flag,
 * and its arrow buttons raise MoveLeft and MoveRight for the host to reorder cards. Two converters
 * turn a colour code into background and foreground brushes. They look the brushes up in static
 * dictionaries that each card's constructor sets to its own resources. All converters therefore
 * share the dictionary of the card created last, and they return null until any card exists.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using GARVATRO.DataModel;

namespace GARVATRO
{
    /// <summary>
    /// Interaktionslogik für TrainingUserStatusItem.xaml
    /// </summary>
    public partial class TrainingUserStatusItem : UserControl
    {
        /// <summary>
        /// Raised by the arrow buttons with this card as sender and null event data; the subscriber
        /// decides how the card moves.
        /// </summary>
        public event EventHandler MoveLeft;
        public event EventHandler MoveRight;

        public TrainingUserStatusItem()
        {
            InitializeComponent();
            // Merging the application resources lets the converters find application-level brush
            // keys through this control's dictionary.
            this.Resources.MergedDictionaries.Add(App.Current.Resources);
            TrainingValueBackgroundConverter.Resources = this.Resources;
            TrainingValueForegroundConverter.Resources = this.Resources;
        }

        private void btClose_Click(object sender, RoutedEventArgs e)
        {
            // Only a TrainingValue context is hidden; any other context is left as it is.
            if(this.DataContext!=null && this.DataContext is TrainingValue)
            {
                ((TrainingValue)this.DataContext).VisibleBySettings = false;
            }
            
        }

        private void btMoveRight_Click(object sender, RoutedEventArgs e)
        {
            if(MoveRight!=null)
            {
                MoveRight(this, null);
            }
        }

        private void btMoveLeft_Click(object sender, RoutedEventArgs e)
        {
            if(MoveLeft!=null)
            {
                MoveLeft(this, null);
            }
        }
    }

    [ValueConversion(typeof(int), typeof(Brush))]
    public class TrainingValueBackgroundConverter : IValueConverter
    {
        public static ResourceDictionary Resources;
        /// <summary>
        /// The value is cast to int, so a non-integer value throws. Codes 1 to 5 pick a coloured
        /// brush. Other codes fall back to NormalBrush, or to a transparent brush when any
        /// converter parameter is given. For example, code 2 gives TrainingValueBlueBackground, and
        /// code 0 with a parameter gives Transparent.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (Resources == null) return null;
            int v = (int)value;
            string res = "NormalBrush";
            if(parameter!=null)
            {
                res = "";
            }
            switch(v)
            {
                case 1:     // red
                    res="TrainingValueRedBackground";
                    break;
                case 2:     // blue
                    res="TrainingValueBlueBackground";
                    break;
                case 3:
                    res="TrainingValueYellowBackground";
                    break;
                case 4:     // orange
                    res="TrainingValueOrangeBackground";
                    break;
                case 5:     // lightred
                    res="TrainingValueLightRedBackground";
                    break;

            }
            if (res == "")
            {
                return Brushes.Transparent;
            }
            return (Brush)Resources[res];
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }

    [ValueConversion(typeof(int), typeof(Brush))]
    public class TrainingValueForegroundConverter : IValueConverter
    {
        public static ResourceDictionary Resources;
        /// <summary>
        /// Codes 3, 4 and 5 get NormalTextBrush; codes 1, 2 and every other integer get
        /// LightTextBrush.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (Resources == null) return null;
            int v = (int)value;
            string res = "LightTextBrush";
            switch(v)
            {
                case 1:     // red
                    res="LightTextBrush";
                    break;
                case 2:     // blue
                    res="LightTextBrush";
                    break;
                case 3:
                    res="NormalTextBrush";
                    break;
                case 4:     // orange
                    res="NormalTextBrush";
                    break;
                case 5:     // lightred
                    res="NormalTextBrush";
                    break;

            }
            return (Brush)Resources[res];
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
