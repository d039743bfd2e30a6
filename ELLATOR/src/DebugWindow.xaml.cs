/*
 * Debug window whose buttons act directly on the shared GARVATROModel singleton. They swap the
 * color theme, copy the current user's stored training data into PWC, IPN and training-result
 * state, and show the touch panel. Two buttons deliberately provoke a FormatException to test
 * error handling. The constructor binds the window to the model and routes trace output into its
 * textbox, so Trace messages written before the window opened also appear there.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GARVATRO.Database;
using GARVATRO.DataModel;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;

namespace GARVATRO
{
    /// <summary>
    /// Interaktionslogik für DebugWindow.xaml
    /// </summary>
    public partial class DebugWindow : Window
    {
        public DebugWindow()
        {
            // InitializeComponent must run first so that traceOutput exists before it is handed to
            // the tracer below.
            InitializeComponent();
            // Bindings declared in the XAML resolve against the model singleton.
            this.DataContext = GARVATROModel.Instance;
            // Assigning Target flushes any messages the listener buffered while it had no textbox.
            if (((App)App.Current).UITracer != null)
            {
                ((App)App.Current).UITracer.Target = this.traceOutput;
            }
        }

        private void btLoadDefaultColors_Click(object sender, RoutedEventArgs e)
        {
            // Each theme button passes a fresh theme from the matching static factory to
            // LoadTheme; the three handlers differ only in the factory they call.
            GARVATROModel.Instance.Colors.LoadTheme(GARVATROColorTheme.GetDefaultTheme());
        }

        private void btLoadPinkColors_Click(object sender, RoutedEventArgs e)
        {
            GARVATROModel.Instance.Colors.LoadTheme(GARVATROColorTheme.GetPinkTheme());
        }

        private void btLoadRedColors_Click(object sender, RoutedEventArgs e)
        {
            GARVATROModel.Instance.Colors.LoadTheme(GARVATROColorTheme.GetRedTheme());
        }

        /// <summary>
        /// Öffne Test-PWC
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtOpenPWC_Click(object sender, RoutedEventArgs e)
        {
            // Without a current user nothing is loaded and the button does nothing.
            if (GARVATROModel.Instance.DataModel.CurrentUser != null)
            {
                // Only the first training with WithPWC true, in the order the list is returned, is
                // copied; the break ends the loop after it, and if none matches, PWC is left
                // unchanged.
                foreach(Training training in GARVATROModel.Instance.DataModel.CurrentUser.getTrainingData((string)null))
                {
                    if (training.WithPWC == true)
                    {
                        // The existing PWC object is modified in place, field by field, rather
                        // than replaced.
                        PWCResult pwc = GARVATRODataModel.Instance.PWC;

                        pwc.MaxPulse = training.MaxPulse;
                        pwc.Result = training.PWCResult;
                        pwc.ResultMode = training.ResultMode;
                        pwc.StepHeight = training.StepHeight;
                        pwc.StepWidth = training.StepWidth;
                        pwc.TargetPulse = training.TargetPulse;
                        pwc.Training = training;
                        pwc.WithPWC = true;
                        break;
                    }
                }    
            }
        }

        /// <summary>
        /// Öffne Test-IPN
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtOpenIPN_Click(object sender, RoutedEventArgs e)
        {
            if (GARVATROModel.Instance.DataModel.CurrentUser != null)
            {
                // Only the flag is set; no training data is read for IPN.
                GARVATROModel.Instance.DataModel.IPN.WithIPN = true;
            }
        }

        /// <summary>
        /// Öffne aktuelle Trainingsergebnisse
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtOpenTrainingResult_Click(object sender, RoutedEventArgs e)
        {
            if (GARVATROModel.Instance.DataModel.CurrentUser != null)
            {
                List<Training> trainings = GARVATROModel.Instance.DataModel.CurrentUser.getTrainingData((string)null);
                // Last throws InvalidOperationException when the user has no stored trainings.
                Training lastTraining = trainings.Last();
                // The final entry of the returned list becomes the training result.
                GARVATROModel.Instance.DataModel.TrainingResult = lastTraining;
            }
        }

        /// <summary>
        /// Öffne Touchscreen aktuelle Trainingsergebnisse
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtOpenTouchPanel_Click(object sender, RoutedEventArgs e)
        {
            // MainWindow must already be set on the model before this button is used.
            GARVATROModel.Instance.MainWindow.touchPanel.showPanel();
        }


        /// <summary>
        /// Button to test send email report
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtTestReport_Click(object sender, RoutedEventArgs e)
        {
            // Converting "bla" always throws FormatException, so the trace line never runs and the
            // catch hands the exception to the App's sendReport.
            try // catch data format exception
            {
                string inp = "bla";
                int res = Convert.ToInt32(inp);
                System.Diagnostics.Trace.WriteLine(inp + " => " + res);
            }
            catch (Exception ex)
            {
                ((App)App.Current).sendReport(ex);
            }

        }
        /// <summary>
        /// Button to raise an intentional unhandled error
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtTestException_Click(object sender, RoutedEventArgs e)
        {
            // Same conversion without a try block, so the FormatException leaves the click handler
            // unhandled.
            string inp = "bla";
            int res = Convert.ToInt32(inp);
            System.Diagnostics.Trace.WriteLine(inp + " => " + res);
        }


    }

}
