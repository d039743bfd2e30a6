/*
 * Attaches limit and target markers to the four bar gauges declared in the XAML, all from the
 * constructor. Each marker takes its position and visibility from bindings on the shared model's
 * DataModel. The RPM and pulse markers also bind an alternation flag to User1's current training
 * values, which swaps them to a second pair of brushes while that flag is true. Brushes are keyed
 * entries in this control's Resources, and the gauges are XAML fields, so everything here depends
 * on the XAML having been loaded.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace GARVATRO
{
	/// <summary>
	/// Interaction logic for TrainingStatus.xaml
	/// </summary>
	public partial class TrainingStatus : UserControl
	{
		public TrainingStatus()
		{
			// Must come first: powerBar, speedBar, rpmBar, pulseBar and the resource entries read
			// below exist only after InitializeComponent, so the Markers.Add calls would hit null
			// gauges without it.
			this.InitializeComponent();

            // The power-limit marker sits at CurrentPowerLimit and is shown only while
            // CurrentPowerLimitOn is true. It has no alternation binding, so it keeps the green
            // pair throughout.
            PELLERIX.Chart.BarGauge2Marker limitPowerMarker = new PELLERIX.Chart.BarGauge2Marker();
            limitPowerMarker.SetBinding(PELLERIX.Chart.BarGauge2Marker.ValueProperty, new System.Windows.Data.Binding()
            {
                Source = GARVATROModel.Instance.DataModel,
                Path = new PropertyPath("CurrentPowerLimit")
            });            
            limitPowerMarker.SetBinding(PELLERIX.Chart.BarGauge2Marker.VisibleProperty, new System.Windows.Data.Binding()
                                    {
                                        Source = GARVATROModel.Instance.DataModel,
                                        Path = new PropertyPath("CurrentPowerLimitOn")
                                    });
            // The ResourceDictionary indexer returns null for a key it cannot find, so a renamed
            // resource leaves MarkerBrush null instead of throwing at startup.
            limitPowerMarker.MarkerBrush = (System.Windows.Media.Brush)Resources["GreenBarMarkerBrush"];
            limitPowerMarker.MarkerBorderBrush = (System.Windows.Media.Brush)Resources["GreenBarBorderBrush"];
            this.powerBar.Markers.Add(limitPowerMarker);
                        
            // The speed limit comes from the current user rather than Settings. WPF re-resolves
            // the two-step path CurrentUser.LimitSpeed when CurrentUser raises a change
            // notification, so switching users moves the marker.
            PELLERIX.Chart.BarGauge2Marker limitSpeedMarker = new PELLERIX.Chart.BarGauge2Marker();            
            // SpeedValueConverter.Instance runs on LimitSpeed before it reaches Value, so the
            // marker gets the converted number. The Visible binding that follows has no converter.
            limitSpeedMarker.SetBinding(PELLERIX.Chart.BarGauge2Marker.ValueProperty, new System.Windows.Data.Binding()
                                    {
                                        Source = GARVATROModel.Instance.DataModel,
                                        Path = new PropertyPath("CurrentUser.LimitSpeed"),
                                        Converter = SpeedValueConverter.Instance
                                    });            
            limitSpeedMarker.SetBinding(PELLERIX.Chart.BarGauge2Marker.VisibleProperty, new System.Windows.Data.Binding()
                                    {
                                        Source = GARVATROModel.Instance.DataModel,
                                        Path = new PropertyPath("CurrentUser.LimitSpeedOn")
                                    });
            limitSpeedMarker.MarkerBrush = (System.Windows.Media.Brush)Resources["GreenBarMarkerBrush"];
            limitSpeedMarker.MarkerBorderBrush = (System.Windows.Media.Brush)Resources["GreenBarBorderBrush"];
            this.speedBar.Markers.Add(limitSpeedMarker);
                        
            // Two RPM markers, low (L) and high (H), bracket the target band on rpmBar. Both take
            // their visibility from Settings.ShowTargetRPMArea, so they always appear and
            // disappear together.
            PELLERIX.Chart.BarGauge2Marker targetRPMMarkerL = new PELLERIX.Chart.BarGauge2Marker();
            targetRPMMarkerL.SetBinding(PELLERIX.Chart.BarGauge2Marker.ValueProperty, new System.Windows.Data.Binding()
            {
                Source = GARVATROModel.Instance.DataModel,
                Path = new PropertyPath("Settings.MinTargetRPM")                
            });
            targetRPMMarkerL.SetBinding(PELLERIX.Chart.BarGauge2Marker.VisibleProperty, new System.Windows.Data.Binding()
            {
                Source = GARVATROModel.Instance.DataModel,
                Path = new PropertyPath("Settings.ShowTargetRPMArea")
            });
            // Alternation binds from GARVATROModel.Instance with the full DataModel path, so it
            // follows a replaced DataModel, whereas the Value and Visible bindings hold the
            // DataModel present at construction. When true, the marker switches to its alternate
            // yellow brushes.
            targetRPMMarkerL.SetBinding(PELLERIX.Chart.BarGauge2Marker.AlternationProperty, new System.Windows.Data.Binding()
                                    {
                                        Source = GARVATROModel.Instance,
                                        Path = new PropertyPath("DataModel.TrainingValues.RPMValue.User1.UnderMinLimit")                                        
                                    });            
            targetRPMMarkerL.MarkerBrush = (System.Windows.Media.Brush)Resources["BlueBarMarkerBrush"];
            targetRPMMarkerL.MarkerBorderBrush = (System.Windows.Media.Brush)Resources["BlueBarBorderBrush"];
            targetRPMMarkerL.AlternateMarkerBrush = (System.Windows.Media.Brush)Resources["YellowBarMarkerBrush"];
            targetRPMMarkerL.AlternateMarkerBorderBrush = (System.Windows.Media.Brush)Resources["YellowBarBorderBrush"];
            this.rpmBar.Markers.Add(targetRPMMarkerL);

            // The high marker mirrors the low one but keys its alternation on OverMaxLimit instead
            // of UnderMinLimit. Each end of the band therefore switches to yellow on its own flag.
            PELLERIX.Chart.BarGauge2Marker targetRPMMarkerH = new PELLERIX.Chart.BarGauge2Marker();
            targetRPMMarkerH.SetBinding(PELLERIX.Chart.BarGauge2Marker.ValueProperty, new System.Windows.Data.Binding()
            {
                Source = GARVATROModel.Instance.DataModel,
                Path = new PropertyPath("Settings.MaxTargetRPM")
            });
            targetRPMMarkerH.SetBinding(PELLERIX.Chart.BarGauge2Marker.VisibleProperty, new System.Windows.Data.Binding()
            {
                Source = GARVATROModel.Instance.DataModel,
                Path = new PropertyPath("Settings.ShowTargetRPMArea")
            });
            targetRPMMarkerH.SetBinding(PELLERIX.Chart.BarGauge2Marker.AlternationProperty, new System.Windows.Data.Binding()
            {
                Source = GARVATROModel.Instance,
                Path = new PropertyPath("DataModel.TrainingValues.RPMValue.User1.OverMaxLimit")
            });
            targetRPMMarkerH.MarkerBrush = (System.Windows.Media.Brush)Resources["BlueBarMarkerBrush"];
            targetRPMMarkerH.MarkerBorderBrush = (System.Windows.Media.Brush)Resources["BlueBarBorderBrush"];
            targetRPMMarkerH.AlternateMarkerBrush = (System.Windows.Media.Brush)Resources["YellowBarMarkerBrush"];
            targetRPMMarkerH.AlternateMarkerBorderBrush = (System.Windows.Media.Brush)Resources["YellowBarBorderBrush"];
            this.rpmBar.Markers.Add(targetRPMMarkerH);


            // Markers go onto pulseBar in the order high target, low target, then maximum pulse.
            // The two target markers share ShowTargetPulseArea for visibility.
            PELLERIX.Chart.BarGauge2Marker targetPulseMarkerH = new PELLERIX.Chart.BarGauge2Marker();            
            targetPulseMarkerH.SetBinding(PELLERIX.Chart.BarGauge2Marker.ValueProperty, new System.Windows.Data.Binding()
                                    {
                                        Source = GARVATROModel.Instance.DataModel,
                                        Path = new PropertyPath("Settings.MaxTargetPulse")
                                    });            
            targetPulseMarkerH.SetBinding(PELLERIX.Chart.BarGauge2Marker.VisibleProperty, new System.Windows.Data.Binding()
            {
                Source = GARVATROModel.Instance.DataModel,
                Path = new PropertyPath("Settings.ShowTargetPulseArea")
            });
            targetPulseMarkerH.SetBinding(PELLERIX.Chart.BarGauge2Marker.AlternationProperty, new System.Windows.Data.Binding()
            {
                Source = GARVATROModel.Instance,
                Path = new PropertyPath("DataModel.TrainingValues.PulseValue.User1.OverMaxLimit")
            });
            // The high pulse marker alternates from red to orange, while the low one alternates
            // from red to yellow, so the two crossings show in different colours.
            targetPulseMarkerH.MarkerBrush = (System.Windows.Media.Brush)Resources["RedBarMarkerBrush"];
            targetPulseMarkerH.MarkerBorderBrush = (System.Windows.Media.Brush)Resources["RedBarBorderBrush"];
            targetPulseMarkerH.AlternateMarkerBrush = (System.Windows.Media.Brush)Resources["OrangeBarMarkerBrush"];
            targetPulseMarkerH.AlternateMarkerBorderBrush = (System.Windows.Media.Brush)Resources["OrangeBarBorderBrush"];
            this.pulseBar.Markers.Add(targetPulseMarkerH);

            PELLERIX.Chart.BarGauge2Marker targetPulseMarkerL = new PELLERIX.Chart.BarGauge2Marker();
            targetPulseMarkerL.SetBinding(PELLERIX.Chart.BarGauge2Marker.ValueProperty, new System.Windows.Data.Binding()
            {
                Source = GARVATROModel.Instance.DataModel,
                Path = new PropertyPath("Settings.MinTargetPulse")
            });
            targetPulseMarkerL.SetBinding(PELLERIX.Chart.BarGauge2Marker.VisibleProperty, new System.Windows.Data.Binding()
            {
                Source = GARVATROModel.Instance.DataModel,
                Path = new PropertyPath("Settings.ShowTargetPulseArea")
            });
            targetPulseMarkerL.SetBinding(PELLERIX.Chart.BarGauge2Marker.AlternationProperty, new System.Windows.Data.Binding()
            {
                Source = GARVATROModel.Instance,
                Path = new PropertyPath("DataModel.TrainingValues.PulseValue.User1.UnderMinLimit")
            });
            targetPulseMarkerL.MarkerBrush = (System.Windows.Media.Brush)Resources["RedBarMarkerBrush"];
            targetPulseMarkerL.MarkerBorderBrush = (System.Windows.Media.Brush)Resources["RedBarBorderBrush"];
            targetPulseMarkerL.AlternateMarkerBrush = (System.Windows.Media.Brush)Resources["YellowBarMarkerBrush"];
            targetPulseMarkerL.AlternateMarkerBorderBrush = (System.Windows.Media.Brush)Resources["YellowBarBorderBrush"];
            this.pulseBar.Markers.Add(targetPulseMarkerL);


            // The maximum-pulse marker does not depend on the target band. Its position is
            // Settings.MaxPulseValue, its visibility is Settings.MaxPulseOn, and its alternation
            // follows PulsePercentValue rather than PulseValue.
            PELLERIX.Chart.BarGauge2Marker maxPulseValueMarker = new PELLERIX.Chart.BarGauge2Marker();
            maxPulseValueMarker.SetBinding(PELLERIX.Chart.BarGauge2Marker.ValueProperty, new System.Windows.Data.Binding()
            {
                Source = GARVATROModel.Instance.DataModel,
                Path = new PropertyPath("Settings.MaxPulseValue")                
            });
            maxPulseValueMarker.SetBinding(PELLERIX.Chart.BarGauge2Marker.VisibleProperty, new System.Windows.Data.Binding()
            {
                Source = GARVATROModel.Instance.DataModel,
                Path = new PropertyPath("Settings.MaxPulseOn")
            });
            maxPulseValueMarker.SetBinding(PELLERIX.Chart.BarGauge2Marker.AlternationProperty, new System.Windows.Data.Binding()
            {
                Source = GARVATROModel.Instance,
                Path = new PropertyPath("DataModel.TrainingValues.PulsePercentValue.User1.OverMaxLimit")                
            });
            maxPulseValueMarker.MarkerBrush = (System.Windows.Media.Brush)Resources["BlackBarMarkerBrush"];
            maxPulseValueMarker.MarkerBorderBrush = (System.Windows.Media.Brush)Resources["BlackBarBorderBrush"];
            // The alternate fill is AltRedBarMarkerBrush, but the alternate border reuses
            // RedBarBorderBrush, the border the pulse target markers use in their normal state.
            maxPulseValueMarker.AlternateMarkerBrush = (System.Windows.Media.Brush)Resources["AltRedBarMarkerBrush"];
            maxPulseValueMarker.AlternateMarkerBorderBrush = (System.Windows.Media.Brush)Resources["RedBarBorderBrush"];
            this.pulseBar.Markers.Add(maxPulseValueMarker);
            
		}
	}
}
