/*
 * Turns an ExportTypeEnum into its display name for one-way WPF bindings. It looks up a string
 * resource, keyed per export type, in the running application's resources.
 */
using System;
using System.Windows.Data;


namespace GARVATRO.Controls
{
   [ValueConversion(typeof(ExportTypeEnum), typeof(string))]
   public class ExportTypeToString : IValueConverter
   {
      public object Convert(object value, Type targetType,
                              object parameter, System.Globalization.CultureInfo culture)
      {
         // Exceptions are swallowed so the binding gets an empty string. These include a null or
         // non-enum value, a missing Application.Current, and a resource that is not a string.
         try
         {
            switch ( (ExportTypeEnum)value )
            {
               case ExportTypeEnum.etCSV:        return (string)System.Windows.Application.Current.Resources[ "ExportType_CSV" ];
               case ExportTypeEnum.etTCX:        return (string)System.Windows.Application.Current.Resources[ "ExportType_TCX" ];
               case ExportTypeEnum.etHRM:        return (string)System.Windows.Application.Current.Resources[ "ExportType_HRM" ];
               case ExportTypeEnum.etXML:        return (string)System.Windows.Application.Current.Resources[ "ExportType_XML" ];
               case ExportTypeEnum.etZippedXML:  return (string)System.Windows.Application.Current.Resources[ "ExportType_ZippedXML" ];
               case ExportTypeEnum.etFIT:        return (string)System.Windows.Application.Current.Resources[ "ExportType_FIT" ];
            }
         }
         catch( Exception )
         {
         }
         // Reached for enum values that have no case and after any caught exception.
         return "";
      }


      public object ConvertBack(object value, Type targetType,
                                object parameter, System.Globalization.CultureInfo culture)
      {
         // Only one-way conversion is supported; a binding that writes back would throw here.
         throw new NotImplementedException();
      }
   }
}
