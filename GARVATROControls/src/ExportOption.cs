/*
 * Holds one selectable export choice as four WPF dependency properties: an enum value, a display
 * label, a checked flag and an enabled flag. Because each is a dependency property, XAML bindings
 * and styles can target it.
 */
using System.Windows;


namespace GARVATRO.Controls
{
   public class ExportOption : DependencyObject
   {
      /// <summary>
      /// Registered without metadata, so Option takes the zero value of ExportOptionsEnum until it
      /// is set.
      /// </summary>
      public static readonly DependencyProperty OptionProperty = DependencyProperty.Register("Option", typeof(ExportOptionsEnum), typeof(ExportOption));
      public static readonly DependencyProperty LabelProperty  = DependencyProperty.Register("Label" , typeof(string)          , typeof(ExportOption), new PropertyMetadata(""));
      /// <summary>
      /// The true defaults for IsChecked and IsEnabled matter only where the value is never
      /// assigned; the constructor always overwrites both.
      /// </summary>
      public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool)           , typeof(ExportOption), new PropertyMetadata(true));
      public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool)           , typeof(ExportOption), new PropertyMetadata(true));

      /// <summary>
      /// Writes go through the CLR setters, so each argument becomes a local value in the property
      /// system and outranks style-supplied values.
      /// </summary>
      public ExportOption(ExportOptionsEnum option, string label, bool isChecked, bool isEnabled)
      {
         Option    = option;
         Label     = label;
         IsChecked = isChecked;
         IsEnabled = isEnabled;
      }

      public ExportOptionsEnum Option
      {
         get { return (ExportOptionsEnum)GetValue(OptionProperty); }
         set { SetValue(OptionProperty, value); }
      }

      public string Label
      {
         get { return (string)GetValue(LabelProperty); }
         set { SetValue(LabelProperty, value); }
      }

      public bool IsChecked
      {
         get { return (bool)GetValue(IsCheckedProperty); }
         set { SetValue(IsCheckedProperty, value); }
      }

      public bool IsEnabled
      {
         get { return (bool)GetValue(IsEnabledProperty); }
         set { SetValue(IsEnabledProperty, value); }
      }

   }
}
