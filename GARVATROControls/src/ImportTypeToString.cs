/*
 * Turns an ImportTypeEnum into its display text from the application resources, with one resource
 * key per type; conversion is one-way only.
 */
using System;
using GARVATRO.DataModel;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace GARVATRO.Controls
{
   // Konvertiert einen Importtyp in den lesbaren Text
   [ValueConversion(typeof(ImportTypeEnum), typeof(string))]
   public class ImportTypeToString : IValueConverter
   {
      public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
      {
         try
         {
            // A value that is not an ImportTypeEnum, including null, makes the cast throw and
            // yields an empty string, as does any type without a case. A missing resource entry
            // gives null.
            switch ((ImportTypeEnum)value)
            {
               case ImportTypeEnum.itUnknown: return (string)Application.Current.Resources["ImportType_Unknown"];
               case ImportTypeEnum.itTCX: return (string)Application.Current.Resources["ImportType_TCX"];
               case ImportTypeEnum.itHRM: return (string)Application.Current.Resources["ImportType_HRM"];
               case ImportTypeEnum.itXML: return (string)Application.Current.Resources["ImportType_XML"];
               case ImportTypeEnum.itZippedXML: return (string)Application.Current.Resources["ImportType_ZippedXML"];
               case ImportTypeEnum.itFIT: return (string)Application.Current.Resources["ImportType_FIT"];
            }
         }
         catch (Exception) { }
         return "";
      }
      #region IValueConverter Members

      public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
      {
         // Converting text back to an import type is not supported and always throws.
         throw new System.NotSupportedException();
      }

      #endregion
   }
}
