using System.Windows;
using System.Windows.Controls;

namespace PELLERIX.Controls
{
    /// <summary>A compass rose laid over the training view (drawn by its template).</summary>
    public class CompassControl : Control
    {
        static CompassControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CompassControl), new FrameworkPropertyMetadata(typeof(CompassControl)));
        }
    }
}
