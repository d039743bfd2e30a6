using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Infragistics.Controls.Charts
{
    /// <summary>
    /// Represents an object that allows the associated series object to be colorized.
    /// </summary>
    [DontObfuscate]
    public abstract class ColorScale : DependencyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Returns the color for a value.
        /// </summary>
        public abstract Color GetColor(double value, double defaultMinimum, double defaultMaximum, IList<double> valueColumn);

        /// <summary>
        /// Called when a property belonging to the object is changed.
        /// </summary>
        /// <param name="propertyName">The name of the property that was changed.</param>
        /// <param name="oldValue">The old value of the property.</param>
        /// <param name="newValue">The new value of the property.</param>
        protected virtual void PropertyUpdated(string propertyName, object oldValue, object newValue)
        {
            // The handler is tested for null first so a change raised with no subscribers does not
            // throw; oldValue and newValue are not forwarded, since PropertyChangedEventArgs
            // carries only the name.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        
        #region INotifyPropertyChanged members

        /// <summary>
        /// Called when a change is made to a property of the object.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;


        #endregion
    }
}
