/*
 * Draws one rectangle per data item, laid end to end along the X axis: the LengthMember property
 * gives each bar's width in axis units and the YMember property its height from zero. Refresh
 * removes the rectangles drawn last time, finds both properties by reflection on the first item's
 * type, and draws while holding the data lock. Remove takes the bars off the canvas. The mouse and
 * key handlers are overridden with empty bodies, so the series does not react to input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Reflection;

namespace PELLERIX.Chart
{
    public class BarSeries : Series
    {
        public BarSeries()
        {
        }

        public static readonly DependencyProperty LengthMemberProperty = DependencyProperty.Register("LengthMember", typeof(string), typeof(BarSeries),
            new PropertyMetadata("", new PropertyChangedCallback((o,e)=>(o as BarSeries).DoAutoRefresh())));

        public string LengthMember
        {
            get { return (string)GetValue(LengthMemberProperty); }
            set { SetValue(LengthMemberProperty, value); }
        }

        public static readonly DependencyProperty BarBorderBrushProperty = DependencyProperty.Register("BarBorderBrush", typeof(Brush), typeof(BarSeries),
            new PropertyMetadata(Brushes.Black, new PropertyChangedCallback((o, e) => (o as BarSeries).DoAutoRefresh())));

        public Brush BarBorderBrush
        {
            get { return (Brush)GetValue(BarBorderBrushProperty); }
            set { SetValue(BarBorderBrushProperty, value); }
        }

        public static readonly DependencyProperty BarFillBrushProperty = DependencyProperty.Register("BarFillBrush", typeof(Brush), typeof(BarSeries),
            new PropertyMetadata(Brushes.Green, new PropertyChangedCallback((o, e) => (o as BarSeries).DoAutoRefresh())));

        public Brush BarFillBrush
        {
            get { return (Brush)GetValue(BarFillBrushProperty); }
            set { SetValue(BarFillBrushProperty, value); }
        }

        public static readonly DependencyProperty BarBorderThicknessProperty = DependencyProperty.Register("BarBorderThickness", typeof(double), typeof(BarSeries),
            new PropertyMetadata(1.0, new PropertyChangedCallback((o, e) => (o as BarSeries).DoAutoRefresh())));
        public double BarBorderThickness
        {
            get { return (double)GetValue(BarBorderThicknessProperty); }
            set { SetValue(BarBorderThicknessProperty, value); }
        }

        protected override void chartCanvas_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {

        }

        protected override void chartCanvas_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }

        protected override void chartCanvas_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {

        }

        protected override void chartCanvas_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {

        }

        protected override void chartCanvas_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {

        }

        protected override void chartCanvas_KeyUp(object sender, KeyEventArgs e)
        {

        }

        protected override void chartCanvas_KeyDown(object sender, KeyEventArgs e)
        {

        }

        /// <summary>
        /// Rectangles this series added to chartCanvas, kept so Refresh and Remove take off only
        /// its own shapes and leave others on the shared canvas.
        /// </summary>
        private List<Rectangle> _rectangles = new List<Rectangle>();
        public override void Remove()
        {
            if (this.chartCanvas != null)
            {
                foreach (Rectangle rect in this._rectangles)
                    this.chartCanvas.Children.Remove(rect);
                _rectangles.Clear();
            }
        }

        public override void Refresh()
        {
            if (this.chartCanvas != null && this.Data != null)
            {
                foreach (Rectangle rect in this._rectangles)
                {
                    if (chartCanvas.Children.Contains(rect))
                        chartCanvas.Children.Remove(rect);
                }
                _rectangles.Clear();

                // LockData and ReleaseData bracket all reading of Data; the empty-data return, the
                // exception path and the normal end each release once.
                this.LockData();
                try
                {

                System.Collections.IEnumerator iter = this.Data.GetEnumerator();
                PropertyInfo xMemberPI = null;
                PropertyInfo yMemberPI = null;
                // The property accessors are taken from the first item's runtime type and reused
                // for every item.
                if (iter.MoveNext())
                {
                    object obj = iter.Current;
                    Type t = obj.GetType();
                    t.GetMembers(BindingFlags.Public | BindingFlags.Instance);
                    t.GetFields(BindingFlags.Public | BindingFlags.Instance);
                    PropertyInfo[] props = t.GetProperties(BindingFlags.Public | BindingFlags.Instance);
                    foreach (PropertyInfo prop in props)
                    {
                        // Matching is by exact name; if LengthMember and YMember name the same
                        // property, only the length accessor is set because of the else-if, and
                        // nothing is drawn.
                        if (prop.Name == this.LengthMember)
                        {
                            yMemberPI = prop;
                        }
                        else if (prop.Name == this.YMember)
                        {
                            xMemberPI = prop;
                        }
                    }
                }
                else
                {
                    // With no items the lock is released and nothing is drawn; the old bars are
                    // already gone.
                    ReleaseData();
                    return;
                }

                // Without both axes and both properties nothing is drawn, though the previous bars
                // have already been removed.
                if (this.XAxis != null && this.YAxis != null && yMemberPI != null && xMemberPI != null)
                {
                    double sumX = 0;
                    foreach (object o in this.Data)
                    {
                        // The length property's value becomes dataX, the bar width, and the
                        // YMember value becomes dataY, the bar height.
                        double dataX = getValue(o, yMemberPI);
                        double dataY = getValue(o, xMemberPI);
                        if (this._yMemberConverter != null)
                        {
                            // The converter is applied to the height value only, and its result is
                            // unboxed as a double.
                            dataY = (double)this._yMemberConverter.Convert(dataY, typeof(double), null, null);
                        }
                        
                        Rectangle rect = new Rectangle();
                        rect.Fill = this.BarFillBrush;
                        rect.Stroke = this.BarBorderBrush;
                        rect.StrokeThickness = this.BarBorderThickness;

                        // Width is the scaled distance between the running start and the start
                        // plus this length; Abs keeps it positive. Lengths 2 and 3 give bars
                        // spanning 0..2 and 2..5.
                        rect.Width = Math.Abs(this.XAxis.GetScaled(sumX + dataX) - this.XAxis.GetScaled(sumX));
                        rect.Height = Math.Abs(this.YAxis.GetScaled(0.0) - this.YAxis.GetScaled(dataY));


                        this._rectangles.Add(rect);
                        this.chartCanvas.Children.Add(rect);
                        Canvas.SetLeft(rect, this.XAxis.GetScaled(sumX));
                        Canvas.SetTop(rect, this.YAxis.GetScaled(dataY));
                        // sumX advances by the unscaled length, so the next bar starts where this
                        // one ends.
                        sumX += dataX;
                    }
                }



                }
                catch
                {
                    // On failure the lock is released and the exception rethrown; bars already
                    // added stay in _rectangles, so the next Refresh or Remove clears them.
                    ReleaseData();
                    throw;
                }
                this.ReleaseData();
            }
        }
    }
}
