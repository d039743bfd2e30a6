/*
 * Shows the user's messages in one grid that switches between the inbox, outbox and archive
 * collections of GARVATROModel.Instance.DataModel.Services, and exposes the selected message
 * through the Message dependency property. Three toggle buttons act as a radio group: each Checked
 * handler clears the other two, relabels the user column, rebinds the grid and asks the service to
 * refresh that box. A shared intern flag stops the handlers from reacting to their own IsChecked
 * changes. When the service raises a change for the box on screen, the grid is rebound. Hover and
 * mouse-down state on rows decides whether the context menu may open and which row it acts on. The
 * grid layout is loaded in the constructor and saved on application shutdown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Ink;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.ServiceModel;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Windows.Threading;
using System.ComponentModel;
using Infragistics.Collections;
using Infragistics.Controls.Charts;
using Infragistics.Windows.Controls;
using System.Windows.Data;
using Infragistics.Controls.Editors;
using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Events;
using Infragistics.Controls.Menus;
using Infragistics.Windows.Controls.Events;

namespace GARVATRO
{
    /// <summary>
    /// Turns a boolean into a font weight for bindings; one-way only, since ConvertBack throws.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(FontWeight))]
    public class BoolToFontWeightConverter : IValueConverter
    {
        /// <summary>
        /// The value must be a boxed bool. A parameter of the string "1" inverts the mapping: true
        /// with no parameter gives Bold, true with "1" gives Normal.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool convert = (bool)value;
            if (parameter != null && parameter is string && parameter as string == "1")
                convert = !convert;
            if (convert)
                return FontWeights.Bold;
            else
                return FontWeights.Normal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public partial class Messaging : UserControl
    {
        /// <summary>
        /// Set while a toggle handler runs, so the Checked and Unchecked handlers it triggers by
        /// setting other buttons' IsChecked return at once.
        /// </summary>
        bool intern;
        /// <summary>
        /// True only while the pointer is over a data record that is selected or has a selected
        /// cell, or right after a mouse-down selected the hovered record; it gates the context
        /// menu.
        /// </summary>
        private bool mouseIsOverRecord = false;
        /// <summary>
        /// The data record under the pointer, whether selected or not; null after the pointer
        /// leaves a record.
        /// </summary>
        private Record overRecord;

        #region public property Message
        /// <summary>
        /// The message chosen in the grid, fetched afresh from the service; null when nothing is
        /// selected or the lookup finds nothing.
        /// </summary>
        public static readonly DependencyProperty MessageProperty =
            DependencyProperty.Register("Message",
            typeof(EvvoVan.Message.MessageObject),
            typeof(Messaging), new PropertyMetadata(null));

        public EvvoVan.Message.MessageObject Message
        {
            get { return (EvvoVan.Message.MessageObject)this.GetValue(MessageProperty); }
            set { SetValue(MessageProperty, value); }
        }
        #endregion

        public Messaging()
        {
            InitializeComponent();

            // Runs after InitializeComponent because it needs lvMessages to exist.
            LoadColumnWidths();

            // The layout is written back only on shutdown, so changes made in this session persist
            // through SaveColumnWidths.
            GARVATROModel.Instance.OnShutDown += new EventHandler(Instance_OnShutDown);

            GARVATROModel.Instance.DataModel.Services.PropertyChanged += Services_PropertyChanged;
            Loaded += new RoutedEventHandler(Messaging_Loaded);
        }

        void Instance_OnShutDown(object sender, EventArgs e)
        {
            SaveColumnWidths();
        }

        private void LoadColumnWidths()
        {
            try
            {
                GARVATRO.DataModel.TableConfig? settings = GARVATRO.DataModel.Config.Instance.GetTableConfig("Messaging");
                // With no stored "Messaging" entry the grid keeps its default layout.
                if (settings.HasValue)
                {
                    lvMessages.LoadCustomizations(settings.Value.Customization, default(CustomizationType));
                }
            }
            catch (Exception e)
            {
                // A failing load is logged and swallowed so the control still opens.
                Trace.WriteLine("Messaging::loadColumnWidths: " + e.Message);
            }
        }

        private void SaveColumnWidths()
        {
            try
            {
                GARVATRO.DataModel.TableConfig config = new GARVATRO.DataModel.TableConfig();
                config.TableName = "Messaging";
                // Stored under the same "Messaging" name that LoadColumnWidths reads.
                config.Customization = lvMessages.SaveCustomizations(false);
                DataModel.Config.Instance.SetTableConfig(config);
            }
            catch (Exception e)
            {
                Trace.WriteLine("Messaging::loadColumnWidths: " + e.Message);
            }
        }

        private void Messaging_Loaded(object sender, RoutedEventArgs e)
        {
            lvMessages.DataSource = GARVATROModel.Instance.DataModel.Services.Inbox;
            // If the button was not yet checked this raises btInbox_Checked, which also sets the
            // "from" label on the user column.
            btInbox.IsChecked = true;
            GARVATROModel.Instance.DataModel.Services.updateInbox();
            Message = null;
        }

        void Services_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Inbox")
            {
                if (btInbox.IsChecked.Value)
                {
                    // Clearing DataSource first makes the grid treat the assignment as a change
                    // even when the service hands back the same collection object. Updates for a
                    // box that is not on screen are ignored.
                    lvMessages.DataSource = null;
                    lvMessages.DataSource = GARVATROModel.Instance.DataModel.Services.Inbox;
                }
            }
            else if (e.PropertyName == "Outbox")
            {
                if (btOutbox.IsChecked.Value)
                {
                    lvMessages.DataSource = null;
                    lvMessages.DataSource = GARVATROModel.Instance.DataModel.Services.Outbox;
                }
            }
            else if (e.PropertyName == "Archive")
            {
                if (btArchive.IsChecked.Value)
                {
                    lvMessages.DataSource = null;
                    lvMessages.DataSource = GARVATROModel.Instance.DataModel.Services.Archive;
                }
            }
        }

        /// <summary>
        /// Selecting the inbox: clears the other toggles, re-enables archiving, relabels the user
        /// column and reloads the inbox.
        /// </summary>
        private void btInbox_Checked(object sender, RoutedEventArgs e)
        {
            if (intern)
                return;
            intern = true;

            // These unchecks raise the other buttons' Unchecked handlers, which return at once
            // because intern is set; without the flag they would re-check their buttons.
            btOutbox.IsChecked = false;
            btArchive.IsChecked = false;
            miArchive.IsEnabled = true;

			// Resource keys pick the localized column label: sender here, recipient in the outbox,
			// either in the archive.
			lvMessages.FieldLayouts[0].Fields["Username"].Label = (string)App.Current.Resources["MessageFrom"];
            lvMessages.DataSource = GARVATROModel.Instance.DataModel.Services.Inbox;
            GARVATROModel.Instance.DataModel.Services.updateInbox();

            intern = false;
        }

        /// <summary>
        /// Unchecking happens only when the user clicks the checked button again; re-checking it
        /// keeps exactly one box selected. The Checked event this raises is ignored because intern
        /// is still set, so the box is not reloaded.
        /// </summary>
        private void btInbox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (intern)
                return;
            intern = true;

            btInbox.IsChecked = true;

            intern = false;
        }

        private void btOutbox_Checked(object sender, RoutedEventArgs e)
        {
            if (intern)
                return;
            intern = true;

            btInbox.IsChecked = false;
            btArchive.IsChecked = false;
            miArchive.IsEnabled = true;

			lvMessages.FieldLayouts[0].Fields["Username"].Label = (string)App.Current.Resources["MessageTo"];
            lvMessages.DataSource = GARVATROModel.Instance.DataModel.Services.Outbox;
            GARVATROModel.Instance.DataModel.Services.updateOutbox();

            intern = false;
        }
        
        private void btArchive_Checked(object sender, RoutedEventArgs e)
        {
            if (intern)
                return;
            intern = true;

            btOutbox.IsChecked = false;
            btInbox.IsChecked = false;
            // Messages already in the archive cannot be archived again, so the menu item is
            // disabled in this view.
            miArchive.IsEnabled = false;

			lvMessages.FieldLayouts[0].Fields["Username"].Label = (string)App.Current.Resources["MessageFromTo"];
            lvMessages.DataSource = GARVATROModel.Instance.DataModel.Services.Archive;
            GARVATROModel.Instance.DataModel.Services.updateArchive();

            intern = false;
        }

        private void btOutbox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (intern)
                return;
            intern = true;

            btOutbox.IsChecked = true;

            intern = false;
        }

        private void btArchive_Unchecked(object sender, RoutedEventArgs e)
        {
            if (intern)
                return;
            intern = true;

            btArchive.IsChecked = true;

            intern = false;
        }

        private void lvMessages_SelectedItemsChanged(object sender, Infragistics.Windows.DataPresenter.Events.SelectedItemsChangedEventArgs e)
        {
            // Cleared first so the detail view is empty when the selection is empty or holds no
            // message record.
            Message = null;

            // With several records selected, only the first drives the Message property.
            if (lvMessages.SelectedItems.Records.Count > 0)
            {
                var record = lvMessages.SelectedItems.Records[0];

                if (record is DataRecord && (record as DataRecord).DataItem is EvvoVan.Message.MessageObject)
                {
                    // Looked up by UID rather than using the grid row, so Message holds the
                    // service's copy.
                    Message = GARVATROModel.Instance.DataModel.Services.getMessage(((record as DataRecord).DataItem as EvvoVan.Message.MessageObject).UID);
                    if (Message != null && !Message.Read)
                    {
                        // Marks unread messages read on first view and refreshes only the "Read"
                        // cell, so the row shows the new state without rebinding the grid.
                        GARVATROModel.Instance.DataModel.Services.setMessageRead(Message.UID);

                        ((record as DataRecord)).RefreshCellValue(lvMessages.FieldLayouts[0].Fields["Read"]);
                    }
                }
            }
        }

        private void lvMessages_FieldLayoutInitialized(object sender, FieldLayoutInitializedEventArgs e)
        {
            e.FieldLayout.SortedFields.Clear();
            // Each time a layout is built, any sort is replaced by Time descending (newest first,
            // not grouped).
            e.FieldLayout.SortedFields.Add(new FieldSortDescription("Time", ListSortDirection.Descending, false));
        }

		private void btNewMessage_Click(object sender, RoutedEventArgs e)
		{
			SendMessage.newMessage();
		}

        private void btReply_Click(object sender, RoutedEventArgs e)
        {
            // Reply and delete act on the single message in Message; the context menu items below
            // act on every selected record.
            if (Message != null)
                SendMessage.replyMessage(Message);
        }

        private void btDelete_Click(object sender, RoutedEventArgs e)
        {
            if (Message != null)
            {
                GARVATROModel.Instance.DataModel.Services.deleteMessage(Message.UID);
            }
        }

        private void miDelete_Click(object sender, RoutedEventArgs e)
        {
            if (lvMessages.SelectedItems.Records.Count > 0)
            {
                // UIDs are collected before any service call so the loop does not run over the
                // selection while a service update may rebind the grid and replace it.
                List<int> uids = new List<int>();
                foreach (var record in lvMessages.SelectedItems.Records)
                {
                    if (record is DataRecord && (record as DataRecord).DataItem is EvvoVan.Message.MessageObject)
                    {
                        uids.Add(((record as DataRecord).DataItem as EvvoVan.Message.MessageObject).UID);
                    }
                }
                foreach (int uid in uids)
                {
                    GARVATROModel.Instance.DataModel.Services.deleteMessage(uid);
                }
            }
        }

        /// <summary>
        /// Same collection pattern as miDelete_Click, but moves each selected message to the
        /// archive.
        /// </summary>
        private void miArchive_Click(object sender, RoutedEventArgs e)
        {
            if (lvMessages.SelectedItems.Records.Count > 0)
            {
                List<int> uids = new List<int>();
                foreach (var record in lvMessages.SelectedItems.Records)
                {
                    if (record is DataRecord && (record as DataRecord).DataItem is EvvoVan.Message.MessageObject)
                    {
                        uids.Add(((record as DataRecord).DataItem as EvvoVan.Message.MessageObject).UID);
                    }
                }
                foreach (int uid in uids)
                {
                    GARVATROModel.Instance.DataModel.Services.archiveMessage(uid);
                }
            }
        }

        /// <summary>
        /// Remembers the hovered data record; the context menu is allowed only if that record, or
        /// one of its cells, is already selected.
        /// </summary>
        private void Record_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is Infragistics.Windows.DataPresenter.RecordPresenter)
            {
                Infragistics.Windows.DataPresenter.RecordPresenter recordPresenter = (Infragistics.Windows.DataPresenter.RecordPresenter)sender;
                if (recordPresenter.Record is DataRecord)
                {
                    overRecord = recordPresenter.Record;
                    if (recordPresenter.Record.IsSelected)
                    {
                        mouseIsOverRecord = true;
                        return;
                    }
                    else if (((DataRecord)(recordPresenter.Record)).Cells != null)
                    {
                        foreach (var cell in ((DataRecord)(recordPresenter.Record)).Cells)
                        {
                            if (cell.IsSelected)
                            {
                                mouseIsOverRecord = true;
                                return;
                            }
                        }
                    }
                }
            }
        }

        private void Record_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving a row disarms the context menu until another record is entered or clicked.
            mouseIsOverRecord = false;
            overRecord = null;
        }

        private void lvMessages_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Marking the event handled stops the context menu from opening over empty space or
            // unselected rows.
            if (!mouseIsOverRecord)
                e.Handled = true;
        }

        /// <summary>
        /// A press on an unselected hovered row makes it the sole selection and active record. The
        /// menu opens on button release, after this handler, so it then acts on the clicked row.
        /// </summary>
        private void dataGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (overRecord != null && !lvMessages.SelectedItems.Records.Contains(overRecord))
            {
                lvMessages.SelectedItems.Records.Clear();
                lvMessages.SelectedItems.Records.Add(overRecord);
                lvMessages.ActiveRecord = overRecord;
                overRecord.IsSelected = true;

                mouseIsOverRecord = true;
            }
        }

        private void dataGrid_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                // Delete works like the context menu item; the handler ignores its sender and
                // arguments, so nulls are passed.
                miDelete_Click(null, null);
            }
        }

        private void lvMessages_Initialized(object sender, EventArgs e)
        {
        }        

        private void lvMessages_LayoutUpdated(object sender, EventArgs e)
        {
        }
    }
}
