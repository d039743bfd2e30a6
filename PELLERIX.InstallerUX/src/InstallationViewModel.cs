/*
 * Drives the engine through detect, plan and apply, and turns the engine's events into State,
 * Progress and Message for the view. Refresh starts detection. DetectComplete picks a State from
 * the detect status, the related-bundle downgrade flag and the WixBundleInstalled variable. The
 * Install or Uninstall command, or the command-line action when the UI is not full, calls Plan,
 * and PlanComplete then calls Apply on the view's thread. Without the full UI, the flow ends by
 * calling Close once it can go no further.
 */
using System;
using System.Windows.Input;
using System.Windows.Interop;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace PELLERIX.InstallerUX
{
    /// <summary>
    /// Drives the install flow through the engine: detect, plan, apply with progress, finish.
    /// The engine raises its events on its own thread; work on the window goes through the
    /// view's dispatcher.
    /// </summary>
    public class InstallationViewModel : PropertyNotifyBase
    {
        public InstallationViewModel(RootViewModel root)
        {
            this.root = root;
            var ba = WixUX.Model.Bootstrapper;
            ba.DetectRelatedBundle += (sender, e) =>
            {
                if (e.Operation == RelatedOperation.Downgrade)
                {
                    // Only ever set to true here; Refresh clears it before each detection so that
                    // an earlier run cannot leak into the next.
                    downgrade = true;
                }
            };
            ba.DetectComplete += DetectComplete;
            ba.PlanComplete += PlanComplete;
            ba.ApplyBegin += (sender, e) => State = InstallationState.Applying;
            ba.CacheAcquireProgress += (sender, e) =>
            {
                cacheProgress = e.OverallPercentage;
                // Progress is the integer mean of the two phases. For example, cache 100 and
                // execute 40 give 70; cache 99 and execute 0 give 49.
                Progress = (cacheProgress + executeProgress) / 2;
            };
            ba.ExecuteProgress += (sender, e) =>
            {
                executeProgress = e.OverallPercentage;
                Progress = (cacheProgress + executeProgress) / 2;
            };
            // Message shows the id of the package now being executed.
            ba.ExecutePackageBegin += (sender, e) => Message = e.PackageId;
            ba.Error += (sender, e) => Message = e.ErrorMessage;
            ba.ApplyComplete += ApplyComplete;
        }

        /// <summary>
        /// Set by the view; closing the window ends the installer.
        /// </summary>
        public EventHandler closeInstaller;

        public InstallationState State
        {
            get { return state; }
            set
            {
                state = value;
                // The setter raises the change event even when the value has not changed.
                OnPropertyChanged("State");
                // Buttons ask their commands again on the UI thread.
                WixUX.View.Dispatcher.BeginInvoke(new Action(CommandManager.InvalidateRequerySuggested));
            }
        }

        public int Progress
        {
            get { return progress; }
            set { progress = value; OnPropertyChanged("Progress"); }
        }

        public string Message
        {
            get { return message; }
            set { message = value; OnPropertyChanged("Message"); }
        }

        public string InstallFolder
        {
            get { return WixUX.Model.InstallFolder; }
            set { WixUX.Model.InstallFolder = value; OnPropertyChanged("InstallFolder"); }
        }

        public ICommand InstallCommand
        {
            get
            {
                if (installCommand == null)
                {
                    // Each command is made once on first read, and the same instance is returned
                    // afterwards.
                    installCommand = new RelayCommand(
                        param => Plan(LaunchAction.Install),
                        param => State == InstallationState.DetectedAbsent);
                }
                return installCommand;
            }
        }

        public ICommand UninstallCommand
        {
            get
            {
                if (uninstallCommand == null)
                {
                    uninstallCommand = new RelayCommand(
                        param => Plan(LaunchAction.Uninstall),
                        param => State == InstallationState.DetectedPresent);
                }
                return uninstallCommand;
            }
        }

        public ICommand LaunchCommand
        {
            get
            {
                if (launchCommand == null)
                {
                    launchCommand = new RelayCommand(
                        param => WixUX.LaunchUrl(LaunchTarget),
                        param => State == InstallationState.Applied && LaunchTarget != "");
                }
                return launchCommand;
            }
        }

        public ICommand FinishCommand
        {
            get
            {
                if (finishCommand == null)
                {
                    // No predicate is given, so Finish is always enabled.
                    finishCommand = new RelayCommand(param => Close());
                }
                return finishCommand;
            }
        }

        public void Refresh()
        {
            // Cleared before Detect is started, since the DetectRelatedBundle events of the new
            // run set it again.
            downgrade = false;
            State = InstallationState.Initializing;
            WixUX.Model.Engine.Detect();
        }

        private string LaunchTarget
        {
            get
            {
                // On a 64-bit OS, a non-empty x64 target is preferred over the general one.
                if (Environment.Is64BitOperatingSystem && WixUX.Model.LaunchTargetX64 != "")
                {
                    return WixUX.Model.LaunchTargetX64;
                }
                return WixUX.Model.LaunchTarget;
            }
        }

        private void DetectComplete(object sender, DetectCompleteEventArgs e)
        {
            // A negative status is a failed HRESULT.
            if (e.Status < 0)
            {
                State = InstallationState.Failed;
            }
            else if (downgrade)
            {
                State = InstallationState.DetectedNewer;
            }
            else if (WixUX.Model.Engine.NumericVariables["WixBundleInstalled"] != 0)
            {
                State = InstallationState.DetectedPresent;
            }
            else
            {
                State = InstallationState.DetectedAbsent;
            }

            // Without the full UI nobody presses a button: the command line's action runs at once.
            if (WixUX.Model.Command.Display != Display.Full)
            {
                // DetectedNewer and Failed have no action to run, so the installer closes instead.
                if (State == InstallationState.DetectedAbsent || State == InstallationState.DetectedPresent)
                {
                    Plan(WixUX.Model.Command.Action);
                }
                else
                {
                    Close();
                }
            }
        }

        private void Plan(LaunchAction action)
        {
            // Both halves are reset so that a second run's average starts from 0.
            cacheProgress = 0;
            executeProgress = 0;
            Progress = 0;
            WixUX.Model.Engine.Plan(action);
        }

        private void PlanComplete(object sender, PlanCompleteEventArgs e)
        {
            if (e.Status < 0)
            {
                State = InstallationState.Failed;
                if (WixUX.Model.Command.Display != Display.Full)
                {
                    Close();
                }
                return;
            }
            // Apply takes the window as parent of the engine's dialogs.
            WixUX.View.Dispatcher.Invoke(new Action(() =>
                WixUX.Model.Engine.Apply(new WindowInteropHelper(WixUX.View).Handle)));
        }

        private void ApplyComplete(object sender, ApplyCompleteEventArgs e)
        {
            // Set to 100 even when the apply failed.
            Progress = 100;
            State = e.Status < 0 ? InstallationState.Failed : InstallationState.Applied;
            if (WixUX.Model.Command.Display != Display.Full)
            {
                Close();
            }
        }

        private void Close()
        {
            // Runs on the UI thread, and the null check happens at that time, so a handler the
            // view set late is still called.
            WixUX.View.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (closeInstaller != null)
                {
                    closeInstaller(this, EventArgs.Empty);
                }
            }));
        }

        private RootViewModel root;
        private InstallationState state;
        private int progress;
        private string message;
        private bool downgrade;
        /// <summary>
        /// The latest overall percentages of the cache and execute phases; Progress is their mean.
        /// </summary>
        private int cacheProgress;
        private int executeProgress;
        private ICommand installCommand;
        private ICommand uninstallCommand;
        private ICommand launchCommand;
        private ICommand finishCommand;
    }
}
