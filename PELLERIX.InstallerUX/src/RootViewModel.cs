/*
 * Top-level view model for RootView. Its title is the engine's AppTitle variable followed by the
 * product version. It owns the InstallationViewModel and offers close and refresh commands, each
 * created on first access.
 */
using System;
using System.Windows.Input;
using System.Xml.XPath;

namespace PELLERIX.InstallerUX
{
    public class RootViewModel : PropertyNotifyBase
    {
        public RootViewModel()
        {
            // WixUX.Model must already exist; WixUX.Run creates it before building this object.
            this.Title = WixUX.Model.Engine.StringVariables["AppTitle"] + " " + WixUX.Model.Version.ToString();
            this.InstallationViewModel = new InstallationViewModel(this);
        }

        public InstallationViewModel InstallationViewModel { get; private set; }

        public ICommand CloseCommand
        {
            get
            {
                if (this.closeCommand == null)
                {
                    this.closeCommand = new RelayCommand(
                        param => WixUX.View.Close());
                }

                return this.closeCommand;
            }
        }

        public ICommand RefreshCommand
        {
            get
            {
                if (this.refreshCommand == null)
                {
                    this.refreshCommand = new RelayCommand(
                        param => this.Refresh(),
                        param => false);
                }

                return this.refreshCommand;
            }
        }

        public string Title { get; private set; }

        public void Refresh()
        {
            this.InstallationViewModel.Refresh();
        }

        private ICommand closeCommand;
        private ICommand refreshCommand;
    }
}
