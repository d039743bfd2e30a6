namespace Infragistics.Controls.Charts
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Windows;

    /// <summary>
    /// Provides information about slice could click.
    /// </summary>
    /// <remarks>
    /// Provides additional information about the slice click event that was executed. This information includes information about the slice item as well as thr slices index.
    /// </remarks>
    /// <seealso cref="FunnelChart"/>
    /// <seealso cref="Infragistics.Controls.Charts.FunnelSliceClickedEventArgs"/>
    [WFWidget]
    [XamWidget()]
    public class FunnelSliceClickedEventArgs : EventArgs
	{
        /// <summary>
        /// Plain backing field with no range check, so Index can be any int, including negative
        /// values; handlers should not assume it falls inside the funnel's item list.
        /// </summary>
        private int _index;
        /// <summary>
        /// The index of the slice clicked. 
        /// </summary>
        /// <seealso cref="Item"/>
        public int Index
        {
            get
            {
               return this._index;
            }
            // The setter stores the value unchecked, so a handler can change Index before later
            // handlers read it.
            set
            {
                this._index = value;
            }
        }

        /// <summary>
        /// Typed as object, so handlers must cast to their own item type; the value can be null,
        /// since nothing here rejects it.
        /// </summary>
        private object _item;
        /// <summary>
        /// Returns the slice clicked. 
        /// </summary>
        /// <remarks>
        /// This is the actual slice object that was clicked.
        /// </remarks>
        /// <seealso cref="Index"/>
        public object Item
        {
            get
            {
                return this._item;
            }
            set
            {
                this._item = value;
            }
        }
    }
}
