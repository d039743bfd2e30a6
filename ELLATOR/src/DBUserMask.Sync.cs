/*
 * Button handlers that drive synchronisation for the user shown in the form through the shared
 * SyncManager. _initEditForm sets its CurrentUser, and showForm clears it when the form closes.
 * Passing null to ActivateSync is used for a new sync user, and a GUID is passed to link an
 * existing one.
 */
using System.Windows.Controls;
using System.Windows;
using GARVATRO.Database;
using GARVATRO.DataModel;
using GARVATRO.Controls;

namespace GARVATRO
{
	/// <summary>
	/// Interaktionslogik für DBUserMask.xaml
	/// </summary>
	public partial class DBUserMask : UserControl
	{
        private void btActivateSync_Click(object sender, RoutedEventArgs e)
        {
            GARVATROModel.Instance.SyncManager.ActivateSync(null);
        }

        private void btDeactivateSync_Click(object sender, RoutedEventArgs e)
        {
            // Deaktivieren
            GARVATROModel.Instance.SyncManager.DeactivateSync();
        }

        private void btActivateSyncSelected_Click(object sender, RoutedEventArgs e)
        {
            // Aktivieren
            if (rbSyncNewUser.IsChecked.Value)
            {
                // Aktivieren für neuen User:
                GARVATROModel.Instance.SyncManager.ActivateSync(null);
            }
            else
            {
                // Einen User auswählen:
                if (cbSyncUsers.SelectedItem != null && cbSyncUsers.SelectedItem is EvvoVan.Sync.SyncUser)
                {
                    var selected = (EvvoVan.Sync.SyncUser) cbSyncUsers.SelectedItem;
                    // After linking to an existing sync user, the form is refilled from
                    // SyncManager.CurrentUser so that the fields show that user's data. The refill
                    // also resets the radio buttons to the new-user option.
                    GARVATROModel.Instance.SyncManager.ActivateSync(selected.GUID);
                    _initEditForm(GARVATROModel.Instance.SyncManager.CurrentUser);
                }
            }
        }

    }
}
