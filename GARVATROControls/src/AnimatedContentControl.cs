/*
 * Fades each new content of the control from transparent to opaque over Duration (300 ms unless
 * set) and then raises OnAnimationDone. A caller can use the event to wait until a content change
 * is fully visible before going on.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace GARVATRO.Controls
{
    /// <summary>
    /// A content control that fades new content in and raises OnAnimationDone when the fade has
    /// finished.
    /// </summary>
    public class AnimatedContentControl : ContentControl
    {
        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register("Duration", typeof(Duration),
            typeof(AnimatedContentControl), new PropertyMetadata(new Duration(TimeSpan.FromMilliseconds(300))));

        public Duration Duration
        {
            get { return (Duration)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        public event EventHandler OnAnimationDone;

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);

            // The fade starts from 0 on every content change. That includes a change made while an
            // earlier fade is still running.
            DoubleAnimation fadeIn = new DoubleAnimation(0.0, 1.0, Duration);
            fadeIn.Completed += (s, e) =>
            {
                if (OnAnimationDone != null)
                {
                    OnAnimationDone(this, EventArgs.Empty);
                }
            };
            BeginAnimation(OpacityProperty, fadeIn);
        }
    }
}
