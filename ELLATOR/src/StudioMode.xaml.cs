using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GARVATRO.Database;
using GARVATRO.DataModel;
using GARVATRO.Device;

namespace GARVATRO
{
    /// <summary>
    /// Studio mode: several users train at once, one on each detected device. The screen assigns
    /// a user (and the ID of a remote control) to every device and sets the device type of the
    /// studio; the assignment is kept in the configuration for the next start. From here the
    /// studio starts a training selection or goes online.
    /// </summary>
    public partial class StudioMode : UserControl
    {
        /// <summary>
        /// One line of the assignment: a device, the chosen user and the remote control ID.
        /// </summary>
        private class DeviceRow
        {
            public DeviceBase Device;
            public ComboBox Users;
            public TextBox RemoteID;
        }

        private List<DeviceRow> rows = new List<DeviceRow>();

        public StudioMode()
        {
            InitializeComponent();

            foreach (GARVATRO.Device.Common.DeviceType t in Enum.GetValues(typeof(GARVATRO.Device.Common.DeviceType)))
            {
                // the other names of a device type (aliases) give the same value once more
                if (t != GARVATRO.Device.Common.DeviceType.dtBase && !cbDeviceType.Items.Contains(t))
                    cbDeviceType.Items.Add(t);
            }
        }

        /// <summary>
        /// Lists the detected devices with the users of the database; each device gets the user
        /// and remote ID stored for its handle.
        /// </summary>
        public void initForm()
        {
            cbDeviceType.SelectedItem = (GARVATRO.Device.Common.DeviceType)Config.Instance.StudioDeviceType;
            if (cbDeviceType.SelectedIndex < 0 && cbDeviceType.Items.Count > 0)
                cbDeviceType.SelectedIndex = 0;

            List<User> users = DB.Instance.getAllUsers();
            rows.Clear();
            gridDevices.Children.Clear();
            gridDevices.RowDefinitions.Clear();

            int r = 0;
            foreach (DeviceBase dev in GARVATROModel.Instance.DataModel.DeviceList)
            {
                if (dev == null)
                    continue;
                DeviceRow row = new DeviceRow();
                row.Device = dev;

                StudioDeviceUser? stored = null;
                foreach (StudioDeviceUser sdu in Config.Instance.StudioUsers)
                {
                    if (sdu.DeviceHandle == dev.Handle)
                        stored = sdu;
                }

                gridDevices.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

                TextBlock name = new TextBlock();
                name.Text = GARVATROModel.Instance.DataModel.getDeviceType(dev) + " (" + dev.Handle + ")";
                name.Margin = new Thickness(4);
                name.VerticalAlignment = VerticalAlignment.Center;
                Grid.SetRow(name, r);
                Grid.SetColumn(name, 0);
                gridDevices.Children.Add(name);

                row.Users = new ComboBox();
                row.Users.Margin = new Thickness(4);
                // The first entry leaves the device unused.
                row.Users.Items.Add("-");
                foreach (User u in users)
                {
                    ComboBoxItem item = new ComboBoxItem() { Content = u.GetAliasOrName(), Tag = u };
                    row.Users.Items.Add(item);
                    if (stored.HasValue && stored.Value.UserID == u.ID)
                        row.Users.SelectedItem = item;
                }
                if (row.Users.SelectedIndex < 0)
                    row.Users.SelectedIndex = 0;
                Grid.SetRow(row.Users, r);
                Grid.SetColumn(row.Users, 1);
                gridDevices.Children.Add(row.Users);

                row.RemoteID = new TextBox();
                row.RemoteID.Margin = new Thickness(4);
                row.RemoteID.MinWidth = 80;
                row.RemoteID.Text = stored.HasValue ? stored.Value.RemoteID : "";
                Grid.SetRow(row.RemoteID, r);
                Grid.SetColumn(row.RemoteID, 2);
                gridDevices.Children.Add(row.RemoteID);

                rows.Add(row);
                r++;
            }
        }

        /// <summary>
        /// The device type chosen for the studio (stored in the configuration).
        /// </summary>
        public GARVATRO.Device.Common.DeviceType getDeviceType()
        {
            GARVATRO.Device.Common.DeviceType t = (GARVATRO.Device.Common.DeviceType)Config.Instance.StudioDeviceType;
            if (cbDeviceType.SelectedItem is GARVATRO.Device.Common.DeviceType)
                t = (GARVATRO.Device.Common.DeviceType)cbDeviceType.SelectedItem;
            Config.Instance.StudioDeviceType = (int)t;
            return t;
        }

        /// <summary>
        /// The devices that got a user, in the order of the device list; the assignment is stored
        /// in the configuration.
        /// </summary>
        public List<UserToDevice> getUserToDeviceList()
        {
            List<UserToDevice> list = new List<UserToDevice>();
            List<StudioDeviceUser> stored = new List<StudioDeviceUser>();
            foreach (DeviceRow row in rows)
            {
                ComboBoxItem item = row.Users.SelectedItem as ComboBoxItem;
                User user = (item != null) ? item.Tag as User : null;
                string remote = row.RemoteID.Text.Trim();
                if (user != null)
                {
                    list.Add(new UserToDevice(row.Device, user, remote));
                    stored.Add(new StudioDeviceUser() { DeviceHandle = row.Device.Handle, UserID = user.ID, RemoteID = remote });
                }
            }
            Config.Instance.StudioUsers.Clear();
            Config.Instance.StudioUsers.AddRange(stored);
            return list;
        }

        private void cbDeviceType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The studio settings show the options of this type.
            if (cbDeviceType.SelectedItem is GARVATRO.Device.Common.DeviceType)
                GARVATROModel.Instance.DataModel.StudioDeviceType = (GARVATRO.Device.Common.DeviceType)cbDeviceType.SelectedItem;
        }

        private void btBack_Click(object sender, RoutedEventArgs e)
        {
            GARVATROModel.Instance.Controller.ShowStartmenu();
        }

        private void btSettings_Click(object sender, RoutedEventArgs e)
        {
            GARVATROModel.Instance.Controller.EditStudioSettings();
        }

        private void btTraining_Click(object sender, RoutedEventArgs e)
        {
            GARVATROModel.Instance.Controller.StudioModusTrainingSelection();
        }

        private void btOnline_Click(object sender, RoutedEventArgs e)
        {
            GARVATROModel.Instance.Controller.StartOnlineStudioMode();
        }
    }
}
