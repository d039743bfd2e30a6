/*
 * Tests the chart logic of the training and course graphs and the training-status gauges, over the
 * WPF, input and Direct2D scene types defined after the test class. Each test builds axes, series,
 * strips, markers or gauges as plain objects, calls their scaling, range, height and colour
 * methods, and checks the results against values worked out by hand. Series find their members by
 * name on TrainingPoint and ProgramStep items. Scene nodes count InvalidateAll calls, so a test
 * can see which changes ask for a redraw. Gauges get their named canvases through
 * Control.TemplateParts before OnApplyTemplate, and the shapes they add to the bar canvas are read
 * back for position, height and colour.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using PELLERIX.Chart.DX;
using PELLERIX.Chart.DX.Model.Scene2D;
using Xunit;
using BarGauge = PELLERIX.Chart.BarGauge;
using BarGauge2 = PELLERIX.Chart.BarGauge2;
using BarGauge2Marker = PELLERIX.Chart.BarGauge2Marker;
using BarGaugeRange = PELLERIX.Chart.BarGaugeRange;
using Helper = PELLERIX.Chart.Helper;

namespace GARVATRO.Tests
{
    /// <summary>
    /// PELLERIX.Chart is drawn with WPF and Direct2D, neither of which runs here. Its logic is
    /// compiled into this project from PELLERIX.Chart's own files (the DX axis, series, line, program bars,
    /// strips and position markers of the training and course graphs, and the gauges of the
    /// training status) over small shims of their WPF and render-core bases (bottom of this file
    /// and ExportImportTests.cs). What stays untested is drawing: the render cores' Direct2D
    /// geometry and the root tree's canvas series, whose bases (Graph, Axis) are WPF controls.
    /// </summary>
    public class ChartTests
    {
        /// <summary>
        /// Item type for line series. Time is in seconds, as the time axis shows 65 as 00:01:05.
        /// Power is a number. Note is a string, used to check a member that exists but is not
        /// numeric.
        /// </summary>
        public class TrainingPoint
        {
            public int Time { get; set; }
            public double Power { get; set; }
            public string Note { get; set; }
        }

        /// <summary>
        /// Convert unboxes a double, so the series passes it the member already read as a double;
        /// 120 s becomes 2 and 300 s becomes 5.
        /// </summary>
        private class SecondsToMinutes : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture) { return (double)value / 60; }
        }

        // The training graph: power over time on a time axis at the bottom and a power axis on the
        // left, as TrainingGraphIntern2 builds them.
        [Fact]
        public void TimeAxis_PowerLine_TrainingValuesBecomePointsAndLabels()
        {
            var points = new List<TrainingPoint> { new TrainingPoint { Time = 0, Power = 100 }, new TrainingPoint { Time = 60, Power = 300 }, new TrainingPoint { Time = 120, Power = 200 } };
            // 600 px for 120 s gives 5 px per second.
            var time = new TimeAxis { Orientation = AxisOrientation.Bottom, Minimum = 0, Maximum = 120, Width = 600 };
            var power = new Axis { Orientation = AxisOrientation.Left, Minimum = 0, Maximum = 400, Interval = 100, Height = 200 };
            var line = new LineSeries { XMember = "Time", YMember = "Power", XAxis = time, YAxis = power, Data = points };

            // Members resolve against the first item; true means both XMember and YMember were
            // found.
            Assert.True(line.CheckPropertyInfo());
            double minX, maxX, minY, maxY;
            line.GetMinMax(out minX, out maxX, out minY, out maxY);
            // The range comes from the data, not from the axes: Y runs 100..300 although the power
            // axis spans 0..400.
            Assert.Equal(new[] { 0.0, 120.0, 100.0, 300.0 }, new[] { minX, maxX, minY, maxY });

            var item = points[1];
            // 60 s times 5 px gives 300.
            Assert.Equal(300.0, time.GetScaled(line.getValue(item, line._xMemberProperty)));
            // Vertical axes count from the bottom: 300 W on a 200 px axis of 0..400 is 150 px up,
            // so 200 - 150 = 50.
            Assert.Equal(50.0, power.GetScaled(line.getValue(item, line._yMemberProperty)));
            // Time labels are hours, minutes and seconds: 65 s is 1 min 5 s.
            Assert.Equal("00:01:05", time.ValueToString(65));
            Assert.Equal("300", power.ValueToString(300));
        }

        // Vertical axes count from the bottom, scaling is floored to whole pixels, and the screen
        // is turned back into values without flooring; before layout every position is 0.
        [Fact]
        public void Axis_ScalesBothWaysAndKeepsItsWindowOnOffset()
        {
            var y = new Axis { Orientation = AxisOrientation.Right, Minimum = 0, Maximum = 30, Height = 100, ValueStringFormat = "F1" };
            // 10 on 0..30 over 100 px is 33.33 px up from the bottom, 66.67 from the top, floored
            // to 66.
            Assert.Equal(66.0, y.GetScaled(10));
            // The way back is not floored: (100 - 66) / 100 * 30 = 10.2, so a round trip drifts by
            // the floored fraction.
            Assert.Equal(10.2, y.GetValueFromScreen(66), 6);
            // Lengths are not flipped: 3 / 30 * 100 = 10.
            Assert.Equal(10.0, y.GetLenScaled(3));
            Assert.Equal(2.0, y.GetValueFromLen(9));
            Assert.Equal("12.5", y.ValueToString(12.5));

            var x = new Axis { Orientation = AxisOrientation.Top, Minimum = 0, Maximum = 100, Width = 400 };
            // Offset moves the window and keeps its width of 100, giving 50..150.
            x.Offset = 50;
            Assert.Equal(new[] { 50.0, 150.0 }, new[] { x.Minimum, x.Maximum });
            // The new Minimum lands on pixel 0.
            Assert.Equal(0.0, x.GetScaled(50));
            // 50 + 100 / 400 * 100 = 75.
            Assert.Equal(75.0, x.GetValueFromScreen(100));
            // Range keeps Minimum and sets the width, giving 50..250.
            x.Range = 200;
            Assert.Equal(new[] { 50.0, 250.0 }, new[] { x.Minimum, x.Maximum });

            Assert.Equal(0.0, new Axis { Maximum = 10 }.GetScaled(5));
        }

        // A live training appends points: appends are drawn on from the cached points, while a
        // removal, replacement or reset makes the series rebuild them all.
        [Fact]
        public void Series_CollectionChanges_AppendOrRebuild()
        {
            var data = new ObservableCollection<TrainingPoint>();
            var line = new LineSeries { XMember = "Time", YMember = "Power", Data = data };
            // An empty collection has no first item to match members against, so resolution fails
            // and both member properties stay unset until the first Add.
            Assert.False(line.CheckPropertyInfo());
            // Both flags are cleared so the next change shows up on its own, and reading SceneNode
            // here creates the node, so the count starts from its first use.
            line.HardRefresh = false;
            line.DataChanged = false;
            int redraws = line.SceneNode.Invalidations;

            // An append resolves the members from the new item, marks the data changed without a
            // full rebuild, and asks for exactly one redraw.
            data.Add(new TrainingPoint { Time = 1, Power = 150 });
            Assert.NotNull(line._xMemberProperty);
            Assert.NotNull(line._yMemberProperty);
            Assert.True(line.DataChanged);
            Assert.False(line.HardRefresh);
            Assert.Equal(redraws + 1, line.SceneNode.Invalidations);

            line.DataChanged = false;
            // A removal cannot be drawn from the cached points, so HardRefresh is raised along
            // with DataChanged.
            data.RemoveAt(0);
            Assert.True(line.HardRefresh);
            Assert.True(line.DataChanged);

            line.HardRefresh = false;
            // DataChanged is still set while StopCollectionChanged is on, and over the removal and
            // this append together the node gets one more redraw request.
            line.StopCollectionChanged = true;
            data.Add(new TrainingPoint { Time = 2, Power = 160 });
            Assert.True(line.DataChanged);
            Assert.Equal(redraws + 2, line.SceneNode.Invalidations);

            // A new collection no longer redraws on the old one's changes.
            line.Data = new ObservableCollection<TrainingPoint>();
            line.StopCollectionChanged = false;
            // After Data was reassigned, an Add to the old collection reaches nothing, and the
            // assignment itself asked for no redraw either.
            data.Add(new TrainingPoint { Time = 3, Power = 170 });
            Assert.Equal(redraws + 2, line.SceneNode.Invalidations);
        }

        // Members are matched by name on the first item; a member that is missing or not a number
        // leaves the series undrawn or plots 0, and converters apply before the range is taken.
        [Fact]
        public void Series_Members_ResolveConvertAndFallBack()
        {
            var points = new List<TrainingPoint> { new TrainingPoint { Time = 120, Power = 90, Note = "x" }, new TrainingPoint { Time = 300, Power = 110, Note = "y" } };
            // Pulse is not a member of TrainingPoint, so resolution fails.
            var line = new LineSeries { XMember = "Time", YMember = "Pulse", Data = points };
            Assert.False(line.CheckPropertyInfo());

            // Note exists, so resolution succeeds, but its string value reads as 0, as does any
            // member read from a null item.
            line.YMember = "Note";
            Assert.True(line.CheckPropertyInfo());
            Assert.Equal(0.0, line.getValue(points[0], line._yMemberProperty));
            Assert.Equal(0.0, line.getValue(null, line._xMemberProperty));

            line.YMember = "Power";
            // The converter applies before GetMinMax compares values, so X spans 2..5 minutes
            // rather than 120..300 seconds.
            line.XMemberConverter = new SecondsToMinutes();
            line.DataMutex = new PELLERIX.Platform.PortableReaderWriterLock();
            double minX, maxX, minY, maxY;
            line.GetMinMax(out minX, out maxX, out minY, out maxY);
            Assert.Equal(new[] { 2.0, 5.0, 90.0, 110.0 }, new[] { minX, maxX, minY, maxY });
        }

        // A series not given data yet has no range, as one with empty data.
        [Fact]
        public void Series_WithoutData_GetMinMaxGivesNoRange()
        {
            double minX, maxX, minY, maxY;
            new LineSeries { XMember = "Time", YMember = "Power" }.GetMinMax(out minX, out maxX, out minY, out maxY);
            // With no data the range keeps its start values with max below min, so any first value
            // would replace both.
            Assert.Equal(new[] { double.MaxValue, double.MinValue, double.MaxValue, double.MinValue }, new[] { minX, maxX, minY, maxY });
        }

        // A query (whose enumerator cannot be reset) binds like a list, and a first item that
        // cannot be read still gives the data lock back.
        [Fact]
        public void Series_QueryData_ResolvesMembersAndFreesTheLock()
        {
            var points = new List<TrainingPoint> { new TrainingPoint { Time = 0, Power = 100 }, new TrainingPoint { Time = 60, Power = 300 } };
            var dataLock = new System.Threading.ReaderWriterLock();
            // Where gives a query whose enumerator cannot be reset; member resolution still reads
            // its first item.
            var line = new LineSeries { XMember = "Time", YMember = "Power", DataMutex = dataLock, Data = points.Where(p => p.Power > 0) };
            Assert.True(line.CheckPropertyInfo());
            // No reader lock is left held once resolution is done.
            Assert.False(dataLock.IsReaderLockHeld);

            // Setting Data resolves members at once, so a null first item throws from the setter,
            // and the lock must still be free afterwards.
            Assert.Throws<NullReferenceException>(() => line.Data = new List<TrainingPoint> { null });
            Assert.False(dataLock.IsReaderLockHeld);

            var steps = new List<ProgramStep> { new ProgramStep { StepLength = 100, Watt = 100 } };
            // The bar series also gets a query from Select; its x axis maps 0..100 onto 100 px.
            var bars = new MultiBarSeries { DataMutex = dataLock, Data = steps.Select(s => s), LengthMember = "StepLength", XAxis = new Axis { Orientation = AxisOrientation.Bottom, Maximum = 100, Width = 100 } };
            bars.Bars.Add(new Bar { YAxis = new Axis { Orientation = AxisOrientation.Left, Maximum = 200, Height = 200 }, BarWidth = 1, ValueMember = "Watt" });
            Assert.True(bars.CheckPropertyInfo());
            // At 50 the only step shows its Watt bar: 100 on a 200 px axis of 0..200 is 100 px up,
            // so the screen height is 200 - 100 = 100.
            Assert.Equal(100.0, bars.getHeightAt(50));
            Assert.False(dataLock.IsReaderLockHeld);
        }

        /// <summary>
        /// One step of a training program. StepLength sets its width on the x axis, and Watt and
        /// Inclination feed the two bars.
        /// </summary>
        public class ProgramStep
        {
            public double StepLength { get; set; }
            public double Watt { get; set; }
            public double Inclination { get; set; }
        }

        // Markers on the course graph ride on the height profile: their height is the line's,
        // interpolated between the points around their position.
        [Fact]
        public void LineSeries_GetHeightAt_InterpolatesTheProfileForMarkers()
        {
            var profile = new List<TrainingPoint> { new TrainingPoint { Time = 0, Power = 100 }, new TrainingPoint { Time = 1000, Power = 150 }, new TrainingPoint { Time = 2000, Power = 50 } };
            var height = new Axis { Orientation = AxisOrientation.Left, Minimum = 0, Maximum = 200, Height = 200 };
            // The profile runs 100, 150 and 50 at 0, 1000 and 2000; heights are screen positions
            // on a 200 px axis of 0..200.
            var line = new LineSeries { XMember = "Time", YMember = "Power", YAxis = height, Data = profile };
            Assert.True(line.CheckPropertyInfo());

            // 500 is halfway from 100 to 150, so 125, drawn at 200 - 125 = 75.
            Assert.Equal(75.0, line.GetHeightAt(500));
            // 1500 is halfway from 150 to 50, so 100, drawn at 100.
            Assert.Equal(100.0, line.GetHeightAt(1500));
            // Before the first point the first value holds (100 gives 100 px); past the last point
            // the last value holds (50 gives 150).
            Assert.Equal(100.0, line.GetHeightAt(-10));
            Assert.Equal(150.0, line.GetHeightAt(3000));
        }

        // The program bars of the course graph: each step is as long as its StepLength, split
        // between the power bar (0.7) and the inclination bar (0.3); markers take their height from
        // the bar under their position, negative values sitting on zero.
        [Fact]
        public void MultiBarSeries_ProgramBars_HeightUnderAPosition()
        {
            // Step one covers 0..100 and step two 100..300 on a 300 px x axis, so one unit is one
            // pixel.
            var steps = new List<ProgramStep> { new ProgramStep { StepLength = 100, Watt = 100, Inclination = 2 }, new ProgramStep { StepLength = 200, Watt = 250, Inclination = -1 } };
            var watt = new Axis { Orientation = AxisOrientation.Left, Minimum = 0, Maximum = 400, Height = 200 };
            var incline = new Axis { Orientation = AxisOrientation.Right, Minimum = -5, Maximum = 5, Height = 200 };
            var bars = new MultiBarSeries { Data = steps, LengthMember = "StepLength", XAxis = new Axis { Orientation = AxisOrientation.Bottom, Maximum = 300, Width = 300 } };
            // Within a step, the first 0.7 of its length is the power bar and the last 0.3 the
            // inclination bar.
            var powerBar = new Bar { YAxis = watt, BarWidth = 0.7, ValueMember = "Watt" };
            var inclinationBar = new Bar { YAxis = incline, BarWidth = 0.3, ValueMember = "Inclination" };
            bars.Bars.Add(powerBar);
            bars.Bars.Add(inclinationBar);
            // Adding a bar to Bars attaches it to the series.
            Assert.Same(bars, powerBar.ParentSeries);
            Assert.True(bars.CheckPropertyInfo());

            // 50 is 50% into step one, under the power bar: 100 W on 0..400 over 200 px is 50 px
            // up, so the screen height is 150.
            Assert.Equal(150.0, bars.getHeightAt(50));
            // 80 is 80% into step one, under the inclination bar: 2 on -5..5 is 7/10 of 200 = 140
            // px up, so 60.
            Assert.Equal(60.0, bars.getHeightAt(80));
            // 150 is 25% into step two, under its power bar: 250 W is 125 px up, so 75.
            Assert.Equal(75.0, bars.getHeightAt(150));
            // 280 is 90% into step two, under inclination -1, which sits on zero: 5/10 of 200 =
            // 100 px up, so 100.
            Assert.Equal(100.0, bars.getHeightAt(280));
            // Past the last step the height stays at 100.
            Assert.Equal(100.0, bars.getHeightAt(400));

            inclinationBar.ValueMember = "Slope";
            // One bar with a missing member makes the whole series fail resolution.
            Assert.False(bars.CheckPropertyInfo());
            bars.Bars.Remove(inclinationBar);
            Assert.Null(inclinationBar.ParentSeries);
            // Removing that bar detaches it, and the remaining bar resolves again.
            Assert.True(bars.CheckPropertyInfo());
        }

        // Evaluation ranges become strips: each item added belongs to the strips and redraws them,
        // and removing or clearing gives items up.
        [Fact]
        public void Strips_Items_AttachAndDetach()
        {
            var strips = new Strips();
            var hill = new StripItem { StartPosition = 1, EndPosition = 2 };
            var sprint = new StripItem { StartPosition = 4, EndPosition = 5 };
            int redraws = strips.SceneNode.Invalidations;
            strips.Items.Add(hill);
            strips.Items.Add(sprint);
            Assert.Same(strips, hill.ParentSeries);
            // Each Add asks for one redraw on the strips' node.
            Assert.Equal(redraws + 2, strips.SceneNode.Invalidations);

            strips.Items.Remove(hill);
            Assert.Null(hill.ParentSeries);
            strips.Items.Clear();
            // Remove and Clear both detach their items, setting ParentSeries back to null.
            Assert.Null(sprint.ParentSeries);
            Assert.Empty(strips.Items);
        }

        // The other riders of a race are markers: moving one only flags it (the course graph checks
        // the flags and redraws), and clearing the markers frees their images.
        [Fact]
        public void PositionMarkers_Riders_FlagMovesAndClearFreesImages()
        {
            var riders = new PositionMarkers { Orientation = System.Windows.Controls.Orientation.Vertical };
            var image = new System.IO.MemoryStream(new byte[16]);
            var rider = new PositionMarkersItem { Caption = "rider 2", MarkerImageStream = image };
            int redraws = riders.SceneNode.Invalidations;
            riders.Markers.Add(rider);
            Assert.Same(riders, rider.ParentSeries);
            Assert.Equal(redraws + 1, riders.SceneNode.Invalidations);

            rider.Position = 1200;
            // Moving a marker only sets PositionHasChanged; the node's count stays where the Add
            // left it.
            Assert.True(rider.PositionHasChanged);
            Assert.Equal(redraws + 1, riders.SceneNode.Invalidations);

            // Clear detaches each marker and drops its image stream after disposing it, and a
            // disposed MemoryStream reports CanRead false.
            riders.Markers.Clear();
            Assert.Null(rider.ParentSeries);
            Assert.Null(rider.MarkerImageStream);
            Assert.False(image.CanRead);
            Assert.Empty(riders.Markers);
        }

        /// <summary>
        /// Gives the gauge its four named template parts and runs OnApplyTemplate, which finds them
        /// by name through GetTemplateChild. The axis canvas's ActualHeight is the only size
        /// supplied, and the gauge lays out its bar and markers over that height. Returns the axis
        /// canvas, which receives the scale labels.
        /// </summary>
        private static Canvas ApplyGaugeTemplate(Control gauge, double height, out Canvas barCanvas, out Canvas markerCanvas)
        {
            var axisCanvas = new Canvas { ActualHeight = height };
            barCanvas = new Canvas();
            markerCanvas = new Canvas();
            gauge.TemplateParts["PART_AxisCanvas"] = axisCanvas;
            gauge.TemplateParts["PART_BarCanvas"] = barCanvas;
            gauge.TemplateParts["PART_MarkerCanvas"] = markerCanvas;
            gauge.TemplateParts["PART_Label"] = new TextBlock();
            gauge.OnApplyTemplate();
            return axisCanvas;
        }

        /// <summary>
        /// Each child of the bar canvas is a Rectangle filled with a RadialGradientBrush. Its
        /// StartColor tells lit (255), partly lit (146) and dim (38) segments apart in the channel
        /// of the segment's colour.
        /// </summary>
        private static Color SegmentColor(Canvas barCanvas, int index)
        {
            return ((RadialGradientBrush)((Rectangle)barCanvas.Children[index]).Fill).StartColor;
        }

        // The power gauge of the training status (0..500 W, a mark every 100 W, the power limit as a
        // marker): the bar is cut into segments of a fifth of a step, lit up to the value.
        [Fact]
        public void BarGauge2_PowerGauge_LightsSegmentsUpToTheValueAndPlacesTheMarker()
        {
            var gauge = new BarGauge2 { Minimum = 0, Maximum = 500, ScaleStep = 100 };
            gauge.Markers.Add(new BarGauge2Marker { Value = 400 });
            Canvas barCanvas, markerCanvas;
            // 500 px for 0..500 gives one pixel per watt and segments of 100 / 5 = 20 px.
            Canvas axisCanvas = ApplyGaugeTemplate(gauge, 500, out barCanvas, out markerCanvas);
            gauge.Value = 250;

            // There is one label per step from Minimum to Maximum, six in all.
            Assert.Equal(new object[] { "0", "100", "200", "300", "400", "500" }, axisCanvas.Children.Select(l => ((Label)l).Content));
            // 25 segments cover 0..500 and one more starts at Maximum, making 26.
            Assert.Equal(26, barCanvas.Children.Count);
            // Segment 11 (220..240) lies below 250 and is fully lit; segment 12 (240..260) holds
            // 250 and is partly lit; segment 13 (260..280) is dim.
            Assert.Equal(255, SegmentColor(barCanvas, 11).G);
            Assert.Equal(146, SegmentColor(barCanvas, 12).G);
            Assert.Equal(38, SegmentColor(barCanvas, 13).G);
            // Segments count up from the bottom, so segment 12 ends at 260 and its top is 500 -
            // 260 = 240.
            Assert.Equal(240.0, Canvas.GetTop(barCanvas.Children[12]));
            // Each segment is 20 px less the one-pixel gap.
            Assert.Equal(19.0, barCanvas.Children[12].Height);
            // Segment 10 starts at 200, a whole step, and loses one more pixel.
            Assert.Equal(18.0, barCanvas.Children[10].Height);

            var marker = (Polygon)Assert.Single(markerCanvas.Children);
            // The marker at 400 W sits at 500 - 400 = 100.
            Assert.Equal(100.0, Canvas.GetTop(marker));
            gauge.Markers[0].Visible = false;
            // A hidden marker is not drawn at all, and the marker canvas shrinks to zero width.
            Assert.Empty(markerCanvas.Children);
            Assert.Equal(0.0, markerCanvas.Width);
        }

        // A scale in steps below 1 (0..1 in halves): every fifth tick from Minimum is a major
        // one, so they sit on the labels at 0, 0.5 and 1.
        [Fact]
        public void BarGauge_StepBelowOne_MajorTicksOnTheLabels()
        {
            var gauge = new BarGauge { Minimum = 0, Maximum = 1, ScaleStep = 0.5 };
            Canvas barCanvas, markerCanvas;
            // Ticks come every 0.1, a fifth of the step, so each is 10 px apart over 100 px.
            ApplyGaugeTemplate(gauge, 100, out barCanvas, out markerCanvas);

            // Major ticks are 3 px high rectangles centred on their value, which is why 1.5 is
            // added to the top.
            var majors = barCanvas.Children.OfType<Rectangle>().Where(r => r.Height == 3);
            Assert.Equal(new[] { 100.0, 50.0, 0.0 }, majors.Select(r => Math.Round(Canvas.GetTop(r) + 1.5)));
        }

        // With a step below 1 (0..1 in halves) no segment starts on a whole step, so all are cut
        // by the one-pixel gap only.
        [Fact]
        public void BarGauge2_StepBelowOne_DrawsItsSegments()
        {
            var gauge = new BarGauge2 { Minimum = 0, Maximum = 1, ScaleStep = 0.5 };
            Canvas barCanvas, markerCanvas;
            ApplyGaugeTemplate(gauge, 100, out barCanvas, out markerCanvas);

            // Segments of 0.1 are 10 px each; 10 cover 0..1 and one starts at Maximum, each 10 - 1
            // = 9 px high.
            Assert.Equal(Enumerable.Repeat(9.0, 11), barCanvas.Children.Select(c => c.Height));
        }

        // Segments take the colour of the first range holding their lower value, else BarColor;
        // values past the scale are clamped (the last segment, past Maximum, stays dim), and below
        // zero the bar is lit from zero downward.
        [Fact]
        public void BarGauge2_RangesColourSegmentsAndValuesAreClamped()
        {
            // 100 px for -50..50 gives segments of 10 units and 10 px, segment i starting at -50 +
            // 10 i.
            var gauge = new BarGauge2 { Minimum = -50, Maximum = 50, ScaleStep = 50 };
            // Red comes before White, so where the ranges overlap (20..30) the order of Ranges
            // decides the colour.
            gauge.Ranges.Add(new BarGaugeRange { StartValue = 20, EndValue = 50, RangeColor = Colors.Red });
            gauge.Ranges.Add(new BarGaugeRange { StartValue = 0, EndValue = 30, RangeColor = Colors.White });
            Canvas barCanvas, markerCanvas;
            ApplyGaugeTemplate(gauge, 100, out barCanvas, out markerCanvas);

            // 80 is clamped to 50 and lights every segment from zero up to Maximum.
            gauge.Value = 80;
            Assert.Equal(11, barCanvas.Children.Count);
            // Segment 9 (40) and segment 7 (20) are red, 20 lying in both ranges; segment 6 (10)
            // lies only in White.
            Assert.Equal(new[] { 255, 255, 0, 255 }, new int[] { SegmentColor(barCanvas, 9).R, SegmentColor(barCanvas, 7).R, SegmentColor(barCanvas, 7).B, SegmentColor(barCanvas, 6).B });
            // Segment 10 starts at 50, past the scale, and stays dim. Segment 4 (-10) is below
            // zero and in no range, so it takes BarColor, dim (G 38, R 0).
            Assert.Equal(new[] { 38, 38, 0 }, new int[] { SegmentColor(barCanvas, 10).R, SegmentColor(barCanvas, 4).G, SegmentColor(barCanvas, 4).R });

            // -25 lights downward from zero: segments 4 (-10..0) and 3 (-20..-10) fully, segment 2
            // (-30..-20) partly, segment 1 (-40..-30) not at all.
            gauge.Value = -25;
            Assert.Equal(new[] { 38, 146, 255, 255 }, new int[] { SegmentColor(barCanvas, 1).G, SegmentColor(barCanvas, 2).G, SegmentColor(barCanvas, 3).G, SegmentColor(barCanvas, 4).G });
            // Segment 5 starts at 0, above the value, and shows the white range dim.
            Assert.Equal(38, SegmentColor(barCanvas, 5).B);
        }

        // A series reads its X and Y members as boxed numbers of any numeric type.
        [Fact]
        public void Helper_CastValueToDouble_ReadsNumericMembers()
        {
            // Every integral and floating type is read, and the unsigned ones keep values beyond
            // the signed range, such as 40000 as ushort and 4000000000u.
            Assert.Equal(250.0, Helper.CastValueToDouble(250));
            Assert.Equal(3725.0, Helper.CastValueToDouble(3725L));
            Assert.Equal(12.5, Helper.CastValueToDouble(12.5f));
            Assert.Equal(99.75, Helper.CastValueToDouble(99.75));
            Assert.Equal(-3.0, Helper.CastValueToDouble((short)-3));
            Assert.Equal(180.0, Helper.CastValueToDouble((byte)180));
            Assert.Equal(-8.0, Helper.CastValueToDouble((sbyte)-8));
            Assert.Equal(40000.0, Helper.CastValueToDouble((ushort)40000));
            Assert.Equal(4000000000.0, Helper.CastValueToDouble(4000000000u));
            Assert.Equal(5.0, Helper.CastValueToDouble(5UL));
        }

        // Values it cannot read plot at 0 instead of stopping the drawing.
        [Fact]
        public void Helper_CastValueToDouble_OtherValuesGiveZero()
        {
            // Null gives 0, a numeric string is not parsed, and decimal is not among the types
            // read.
            Assert.Equal(0.0, Helper.CastValueToDouble(null));
            Assert.Equal(0.0, Helper.CastValueToDouble("42"));
            Assert.Equal(0.0, Helper.CastValueToDouble(1.5m));
        }
    }
}

namespace PELLERIX.Chart.DX
{
    // The members of the DX chart's base classes and render core that the linked DX files
    // call. No device exists here: scene nodes hold the values they are given and draw nothing.

    public abstract class TextModel2DBase : Elements2D.Element2D
    {
        public System.Windows.Media.Brush Fill { get; set; }
    }

    /// <summary>
    /// Holds the base-line brush, its Direct2D counterpart and a changed flag. UpdateAxis and
    /// DoRefresh do nothing, so calls a series makes back into its graph have no effect.
    /// </summary>
    public class Graph
    {
        public System.Windows.Media.Brush BaseLineBrush { get; set; }
        internal SharpDX.Direct2D1.Brush D2DBaseLineBrush;
        internal bool D2DBaseLineBrushChanged;
        internal void UpdateAxis(bool all) { }
        internal void DoRefresh() { }
    }

    public sealed class RenderContext2D
    {
        public SharpDX.Direct2D1.DeviceContext DeviceContext { get; set; }
        public Device2DResources DeviceResources { get; set; }
    }

    public sealed class Device2DResources
    {
        public SharpDX.WIC.ImagingFactory WICImgFactory { get; set; }
    }

    public static class BrushExtensions
    {
        /// <summary>
        /// Returns null for any brush, so every Direct2D brush an axis or series builds is null,
        /// and the scene nodes receive null brushes.
        /// </summary>
        public static SharpDX.Direct2D1.Brush ToD2DBrush(this System.Windows.Media.Brush brush, SharpDX.Direct2D1.DeviceContext context)
        {
            return null;
        }
    }
}

namespace PELLERIX.Chart.DX.Elements2D
{
    using System.Windows;
    using PELLERIX.Chart.DX.Model.Scene2D;

    public abstract class Element2D : DependencyObject
    {
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(bool), typeof(Element2D));

        /// <summary>
        /// Width and Height start at positive infinity rather than 0.
        /// </summary>
        public double Width { get; set; } = double.PositiveInfinity;
        public double Height { get; set; } = double.PositiveInfinity;

        private SceneNode2D sceneNode;
        /// <summary>
        /// The node is created on first read and given its defaults once, so a test that reads
        /// Invalidations before acting creates the node and counts from that point.
        /// </summary>
        public SceneNode2D SceneNode
        {
            get
            {
                if (sceneNode == null)
                {
                    sceneNode = OnCreateSceneNode();
                    AssignDefaultValuesToSceneNode(sceneNode);
                }
                return sceneNode;
            }
        }

        protected abstract SceneNode2D OnCreateSceneNode();
        protected virtual void AssignDefaultValuesToSceneNode(SceneNode2D node) { }
        protected virtual void OnAttached() { }
        protected virtual void OnUpdate(PELLERIX.Chart.DX.RenderContext2D context) { }
        protected virtual void Dispose(bool disposing) { }
    }
}

namespace PELLERIX.Chart.DX.Extensions
{
    public static class D2DConverters
    {
        /// <summary>
        /// Maps the WPF orientation to the scene's: anything other than Horizontal becomes
        /// Vertical.
        /// </summary>
        public static Model.Scene2D.Orientation ToD2DOrientation(this System.Windows.Controls.Orientation orientation)
        {
            return orientation == System.Windows.Controls.Orientation.Horizontal ? Model.Scene2D.Orientation.Horizontal : Model.Scene2D.Orientation.Vertical;
        }
    }
}

namespace PELLERIX.Chart.DX.Model.Scene2D
{
    public enum Orientation { Horizontal, Vertical }

    /// <summary>
    /// Draws nothing. InvalidateAll only counts calls, and the tests use that count as the number
    /// of redraw requests.
    /// </summary>
    public class SceneNode2D
    {
        public int Invalidations { get; private set; }
        public void InvalidateAll() { Invalidations++; }
        /// <summary>
        /// Collect returns its argument unchanged, and RemoveAndDispose only resets the reference
        /// to its default.
        /// </summary>
        public T Collect<T>(T toDispose) { return toDispose; }
        public void RemoveAndDispose<T>(ref T objectToDispose) { objectToDispose = default(T); }
    }
}

namespace PELLERIX.Chart.DX.Model.Scene2D.Chart
{
    /// <summary>
    /// The constructors ignore their element, and the properties hold whatever the element pushes
    /// into them, so the element's update code runs without a device.
    /// </summary>
    public class AxisSceneNode2D : SceneNode2D
    {
        public AxisSceneNode2D(Axis axis) { }
        public string Caption { get; set; }
        public string ValueStringFormat { get; set; }
        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public double Interval { get; set; }
        public int MinorLineCount { get; set; }
        public bool ShowMinorLines { get; set; }
        public AxisOrientation Orientation { get; set; }
        public double GridThickness { get; set; }
        public SharpDX.Direct2D1.Brush MainStrokeBrush { get; set; }
        public SharpDX.Direct2D1.Brush MinorStrokeBrush { get; set; }
    }

    public class LineSeriesSceneNode2D : SceneNode2D
    {
        public LineSeriesSceneNode2D(LineSeries series) { }
        public double ProgressPosition { get; set; }
        public bool ReduceSameXValues { get; set; }
        public bool FillArea { get; set; }
        public double FillGradientMin { get; set; }
        public double FillGradientMax { get; set; }
        public SharpDX.Direct2D1.Brush PassedFillBrush { get; set; }
    }

    public class MultiBarSeriesSceneNode2D : SceneNode2D
    {
        public MultiBarSeriesSceneNode2D(MultiBarSeries series) { }
        public double ProgressPosition { get; set; }
    }

    public class PositionMarkersSceneNode2D : SceneNode2D
    {
        public PositionMarkersSceneNode2D(PositionMarkers markers) { }
        public Series RelativeSeries { get; set; }
        public Orientation Orientation { get; set; }
    }

    public class StripsSceneNode2D : SceneNode2D
    {
        public StripsSceneNode2D(Strips strips) { }
    }
}

namespace System.Windows.Data
{
    /// <summary>
    /// Only Convert is declared; the converters used here have no ConvertBack.
    /// </summary>
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, Globalization.CultureInfo culture);
    }
}

namespace System.Windows.Input
{
    public class MouseEventArgs : EventArgs { }
    public class MouseButtonEventArgs : MouseEventArgs { }
    /// <summary>
    /// Key carries the pressed key to key handlers; the Key enum has only Delete and the two Shift
    /// keys.
    /// </summary>
    public class KeyEventArgs : EventArgs
    {
        public Key Key { get; set; }
    }

    public enum Key { Delete, LeftShift, RightShift }
}

namespace System.Windows
{
    // The element members the linked gauges (BarGauge.cs, BarGauge2.cs, BarGaugeRange.cs) use.
    // Nothing is laid out: a canvas's ActualHeight is what the test gives it.

    public struct Point
    {
        public Point(double x, double y) { X = x; Y = y; }
        public double X, Y;
    }

    public struct Size
    {
        public Size(double width, double height) { Width = width; Height = height; }
        public double Width, Height;
    }

    public struct Thickness
    {
        /// <summary>
        /// Both constructors discard their lengths, so a Thickness carries no value.
        /// </summary>
        public Thickness(double uniformLength) { }
        public Thickness(double left, double top, double right, double bottom) { }
    }

    public struct FontWeight { }

    public class FrameworkPropertyMetadata : PropertyMetadata
    {
        public FrameworkPropertyMetadata(object defaultValue) : base(defaultValue) { }
    }

    public class PropertyPath
    {
        /// <summary>
        /// The path string is discarded.
        /// </summary>
        public PropertyPath(string path) { }
    }

    public class SizeChangedEventArgs : EventArgs { }
    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    /// <summary>
    /// AllowMultiple lets a control declare each of its named parts with its own attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class TemplatePartAttribute : Attribute
    {
        public string Name { get; set; }
        public Type Type { get; set; }
    }

    /// <summary>
    /// Plain properties with no layout: ActualHeight is whatever is assigned, and SizeChanged is
    /// never raised here.
    /// </summary>
    public class FrameworkElement : DependencyObject
    {
        public static readonly DependencyProperty DefaultStyleKeyProperty = DependencyProperty.Register("DefaultStyleKey", typeof(object), typeof(FrameworkElement));
        public double Width { get; set; }
        public double Height { get; set; }
        public double ActualHeight { get; set; }
        public Thickness Margin { get; set; }
        public Size DesiredSize { get; private set; }
        public Media.Effects.DropShadowEffect Effect { get; set; }
        public event SizeChangedEventHandler SizeChanged;
        /// <summary>
        /// Every element measures to 20 by 10 whatever room it is given, so positions derived from
        /// DesiredSize are fixed offsets.
        /// </summary>
        public void Measure(Size availableSize) { DesiredSize = new Size(20, 10); }
        /// <summary>
        /// Bindings are ignored, so bound values never flow.
        /// </summary>
        public void SetBinding(DependencyProperty dp, Data.Binding binding) { }
    }
}

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public double FontSize { get; set; }
        public Media.FontFamily FontFamily { get; set; }
        public FontWeight FontWeight { get; set; }
        public Media.Brush Foreground { get; set; }
        public Thickness Padding { get; set; }
        /// <summary>
        /// Named parts a test registers before OnApplyTemplate; GetTemplateChild looks them up here
        /// and returns null for a name that was not registered.
        /// </summary>
        public Collections.Generic.Dictionary<string, DependencyObject> TemplateParts { get; } = new Collections.Generic.Dictionary<string, DependencyObject>();
        public virtual void OnApplyTemplate() { }
        protected DependencyObject GetTemplateChild(string childName)
        {
            DependencyObject part;
            return TemplateParts.TryGetValue(childName, out part) ? part : null;
        }
    }

    public class Label : Control
    {
        public object Content { get; set; }
    }

    public class TextBlock : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBlock));
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Media.Brush), typeof(TextBlock));
    }

    public class Canvas : FrameworkElement
    {
        public static readonly DependencyProperty LeftProperty = DependencyProperty.Register("Left", typeof(double), typeof(Canvas));
        public static readonly DependencyProperty TopProperty = DependencyProperty.Register("Top", typeof(double), typeof(Canvas));
        public static readonly DependencyProperty RightProperty = DependencyProperty.Register("Right", typeof(double), typeof(Canvas));
        /// <summary>
        /// A plain list, read back by index in the order the gauge added its shapes.
        /// </summary>
        public Collections.Generic.List<FrameworkElement> Children { get; } = new Collections.Generic.List<FrameworkElement>();
        /// <summary>
        /// Attached positions are stored as dependency property values on the element, and GetTop
        /// unboxes the stored double.
        /// </summary>
        public static void SetLeft(FrameworkElement element, double length) { element.SetValue(LeftProperty, length); }
        public static void SetTop(FrameworkElement element, double length) { element.SetValue(TopProperty, length); }
        public static void SetRight(FrameworkElement element, double length) { element.SetValue(RightProperty, length); }
        public static double GetTop(FrameworkElement element) { return (double)element.GetValue(TopProperty); }
    }

    public enum Orientation { Horizontal, Vertical }
}

// Namespaces the linked DX files import without using a type of them.
namespace System.Windows.Media.Media3D { internal static class Unused { } }
namespace System.Windows.Input.StylusPlugIns { internal static class Unused { } }
namespace System.Windows.Markup { internal static class Unused { } }
namespace System.Windows.Interop { internal static class Unused { } }

namespace System.Windows.Shapes
{
    public class Shape : FrameworkElement
    {
        public Media.Brush Fill { get; set; }
        public Media.Brush Stroke { get; set; }
        public double StrokeThickness { get; set; }
    }

    public class Rectangle : Shape
    {
        public double RadiusX { get; set; }
        public double RadiusY { get; set; }
    }

    public class Line : Shape
    {
        public double X1 { get; set; }
        public double X2 { get; set; }
        public double Y1 { get; set; }
        public double Y2 { get; set; }
    }

    public class Polygon : Shape
    {
        public Collections.Generic.List<Point> Points { get; } = new Collections.Generic.List<Point>();
    }
}

namespace System.Windows.Media
{
    public class FontFamily { }

    public class RadialGradientBrush : Brush
    {
        /// <summary>
        /// Keeps the two colours it is built with; the gauge tests read StartColor to tell a
        /// segment's colour and brightness.
        /// </summary>
        public RadialGradientBrush(Color startColor, Color endColor) { StartColor = startColor; EndColor = endColor; }
        public Color StartColor { get; }
        public Color EndColor { get; }
    }
}

namespace System.Windows.Media.Effects
{
    public class DropShadowEffect
    {
        public Color Color { get; set; }
        public double ShadowDepth { get; set; }
    }
}

namespace System.Windows.Data
{
    public class Binding
    {
        /// <summary>
        /// Source and Path are stored but never applied, since SetBinding does nothing.
        /// </summary>
        public object Source { get; set; }
        public PropertyPath Path { get; set; }
    }
}
