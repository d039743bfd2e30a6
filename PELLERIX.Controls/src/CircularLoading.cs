using System.Windows;
using System.Windows.Controls;

namespace PELLERIX.Controls
{
    /// <summary>A turning ring of dots shown while something loads (its template turns while visible).</summary>
    public class CircularLoading : Control
    {
        static CircularLoading()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CircularLoading), new FrameworkPropertyMetadata(typeof(CircularLoading)));
        }
    }
}
