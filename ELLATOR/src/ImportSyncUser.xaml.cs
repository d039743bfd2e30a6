using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using GARVATRO.Database;
using EvvoVan.Sync;

namespace GARVATRO
{
    /// <summary>
    /// Imports users of the configured storage account (training data synchronisation) that this
    /// installation does not have yet: lists them, and downloads the chosen ones into the root
    /// group.
    /// </summary>
    public partial class ImportSyncUser : UserControl
    {
        private DispatcherFrame frame;
        /// <summary>
        /// Starts as true, so every way of closing the dialog except the Import button counts as a
        /// cancel.
        /// </summary>
        private bool cancel = true;
        private Button btClose2;
        private TextBlock tbCaption;
        private Border bCaptionBorder;

        public ImportSyncUser()
        {
            InitializeComponent();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            btClose2 = (Button)GetTemplateChild("PART_CloseButton");
            btClose2.Click += BtClose_Click;
            tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
            tbCaption.Text = GARVATROModel.GetResource("Caption_ImportSyncUser");
            bCaptionBorder = (Border)GetTemplateChild("PART_CaptionBorder");
        }

        /// <summary>
        /// Logs into the storage account when needed, offers the online users missing here and
        /// imports the selected ones. Returns after the import (or when nothing is to import).
        /// </summary>
        public static void ImportUser()
        {
            // One shared control instance from the model is reused for every import, so all
            // per-run state is reset below.
            ImportSyncUser isu = GARVATROModel.Instance.ImportSyncUserControl;

            GARVATROModel.ShowWait(true);
            List<SyncUser> available = new List<SyncUser>();
            try
            {
                // Guid.Empty marks that there is no sync session yet. Only then is a login made.
                if (GARVATROModel.Instance.DataModel.Services.SyncSessionID == Guid.Empty)
                {
                    GARVATROModel.Instance.DataModel.Services.loginSyncUser();
                }
                List<string> local = new List<string>();
                foreach (User u in DB.Instance.getAllUsers())
                {
                    local.Add(u.GUID);
                }
                foreach (SyncUser su in GARVATROModel.Instance.DataModel.SyncService.GetUsers())
                {
                    // Online users without a GUID are never offered. Neither is a user whose GUID
                    // already exists locally.
                    if (!String.IsNullOrEmpty(su.GUID) && !local.Contains(su.GUID))
                    {
                        available.Add(su);
                    }
                }
            }
            finally
            {
                // There is no catch here. The overlay is hidden even when login or listing throws,
                // and the exception still reaches the caller.
                GARVATROModel.ShowWait(false);
            }

            // With nothing to offer, the dialog is never shown.
            if (available.Count == 0)
            {
                GARVATRO.Controls.MessageBoxControl.Show((string)Application.Current.Resources["Msg_NoSyncUsersToImport"]);
                return;
            }

            isu.lbUsers.ItemsSource = available;
            isu.lbUsers.SelectedItems.Clear();
            // Reset so a previous Import click cannot carry over into this run.
            isu.cancel = true;

            GARVATROModel.Instance.showModal(isu, false);
            // The frame is created only after the modal is shown, so close() before this point
            // finds frame null and only sets cancel.
            isu.frame = new DispatcherFrame(true);
            isu.lbUsers.Focus();
            // Blocks here in a nested message loop until close() sets Continue to false. The UI
            // keeps running meanwhile.
            Dispatcher.PushFrame(isu.frame);
            GARVATROModel.Instance.removeModal(isu, false);
            // Cleared so a late close() does not touch a frame that has already ended.
            isu.frame = null;

            if (!isu.cancel)
            {
                List<SyncUser> selected = new List<SyncUser>();
                // The selection is read before ItemsSource is cleared below, which would empty it.
                foreach (object o in isu.lbUsers.SelectedItems)
                {
                    selected.Add((SyncUser)o);
                }
                isu.import(selected);
            }
            // The shared control keeps no users from this run.
            isu.lbUsers.ItemsSource = null;
        }

        /// <summary>
        /// Each user is created from the online data (UpdateLocalUser creates the local record of
        /// a user not stored yet). A user whose download fails is counted and reported.
        /// </summary>
        private void import(List<SyncUser> users)
        {
            int failed = 0;
            GARVATROModel.ShowWait(true);
            try
            {
                UserGroup root = DB.Instance.getRoot((string)Application.Current.Resources["RootGroupName"]);
                foreach (SyncUser su in users)
                {
                    User user = new User();
                    user.GUID = su.GUID;
                    user.Parent = root;
                    // A result of zero or below counts as a failed user. The loop goes on with the
                    // rest.
                    if (GARVATROModel.Instance.DataModel.SyncService.UpdateLocalUser(user) <= 0)
                    {
                        failed++;
                    }
                }
            }
            finally
            {
                GARVATROModel.ShowWait(false);
            }
            // Runs once after all users, including when some failed.
            GARVATROModel.Instance.DataModel.updateHasUsers();
            if (failed > 0)
            {
                GARVATRO.Controls.MessageBoxControl.ShowError((string)Application.Current.Resources["Msg_SyncUserImportFailed"]);
            }
        }

        private void close(bool cancelled)
        {
            cancel = cancelled;
            // Only ends the wait when ImportUser is blocked in PushFrame.
            if (frame != null)
                frame.Continue = false;
        }

        private void lbUsers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Import is possible only with at least one user selected.
            btImport.IsEnabled = lbUsers.SelectedItems.Count > 0;
        }

        private void btImport_Click(object sender, RoutedEventArgs e)
        {
            close(false);
        }

        private void btAbort_Click(object sender, RoutedEventArgs e)
        {
            close(true);
        }

        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            close(true);
        }

        private void ImportSyncUser_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                close(true);
                e.Handled = true;
            }
        }
    }
}
