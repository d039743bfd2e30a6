using System.Windows;
using System.Windows.Media;

namespace PELLERIX.Common
{
    /// <summary>
    /// Presentation source on a thread of its own: its root visual is shown through the HostVisual
    /// given, which a VisualWrapper places in the UI thread's tree. The root is measured and arranged
    /// to its desired size when set.
    /// </summary>
    public class VisualTargetPresentationSource : PresentationSource
    {
        private readonly VisualTarget visualTarget;

        public VisualTargetPresentationSource(HostVisual hostVisual)
        {
            visualTarget = new VisualTarget(hostVisual);
        }

        public override Visual RootVisual
        {
            get { return visualTarget.RootVisual; }
            set
            {
                Visual oldRoot = visualTarget.RootVisual;
                visualTarget.RootVisual = value;
                RootChanged(oldRoot, value);
                UIElement element = value as UIElement;
                if (element != null)
                {
                    element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    element.Arrange(new Rect(element.DesiredSize));
                }
            }
        }

        public override bool IsDisposed
        {
            get { return false; }
        }

        protected override CompositionTarget GetCompositionTargetCore()
        {
            return visualTarget;
        }
    }
}
