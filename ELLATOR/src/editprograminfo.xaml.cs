/*
 * Runs the modal dialog for a program's name, virtual directory, two comments, video URL and
 * optional country. getInfo fills a shared instance of this control, shows it modally and pumps a
 * nested DispatcherFrame until OK, Abort, Escape or the close button ends it. It then copies the
 * trimmed fields back through its ref parameters and returns whether the dialog was confirmed. The
 * country list is rebuilt from Services.AllCountries when the control loads and whenever the
 * service reports a change to AllCountries, and the remembered ISO code is selected again after
 * each rebuild.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using GARVATRO.Controls;
using EvvoVan.Track;

namespace GARVATRO
{
    /// <summary>
    /// Interaction logic for EditProgramInfo.xaml
    /// </summary>
    public partial class EditProgramInfo : UserControl
    {
        /// <summary>
        /// Non-null only while getInfo is waiting, so the button handlers check it before stopping
        /// it.
        /// </summary>
        private DispatcherFrame frame;
        private bool cancel = false;
        private Button btClose2;
        private TextBlock tbCaption;
        private Border bCaptionBorder;

        /// <summary>
        /// Holds the requested country code so it can be selected again after loadCountries
        /// replaces the list items.
        /// </summary>
        private string selCountry = "";
        private ObservableCollection<CountryInfo> Countries = new ObservableCollection<CountryInfo>();

        public EditProgramInfo()
        {
            InitializeComponent();

            this.Loaded += new RoutedEventHandler(EditProgramInfo_Loaded);
            this.PreviewKeyUp += new KeyEventHandler(EditProgramInfo_PreviewKeyUp);
            this.PreviewKeyDown += new KeyEventHandler(EditProgramInfo_PreviewKeyDown);
            GARVATROModel.Instance.DataModel.Services.PropertyChanged += Services_PropertyChanged;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            btClose2 = (Button)GetTemplateChild("PART_CloseButton");
            btClose2.Click += BtClose_Click;
            tbCaption = (TextBlock)GetTemplateChild("PART_Caption");
            tbCaption.Text = GARVATROModel.GetResource("Caption_EditProgramInfo");
            bCaptionBorder = (Border)GetTemplateChild("PART_CaptionBorder");
        }

        private void BtClose_Click(object sender, RoutedEventArgs e)
        {
            cancel = true;
            if (frame != null)
                frame.Continue = false;
        }

        /// <summary>
        /// Escape works like Abort and is marked handled so that it goes no further.
        /// </summary>
        private void EditProgramInfo_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                btAbort_Click(this, null);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Return on key-up works like OK, so the name check still applies.
        /// </summary>
        private void EditProgramInfo_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Return)
                btOK_Click(sender, null);
        }

        /// <summary>
        /// Before loading, this is skipped, because the Loaded handler calls loadCountries itself.
        /// </summary>
        void Services_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.IsLoaded && e.PropertyName == "AllCountries")
                loadCountries();
        }

        /// <summary>
        /// Does nothing while the countries are still loading. Otherwise it puts an entry with an
        /// empty code first, so an empty country code selects that entry.
        /// </summary>
        private void loadCountries()
        {
            if (!(GARVATROModel.Instance.DataModel.Services.AllCountriesLoading))
            {
                Countries.Clear();
                Countries.Add(new CountryInfo() { cn_iso_2 = "", cn_short_de = "Ohne Angabe", cn_short_en = "Not set" });
                foreach (CountryInfo ci in GARVATROModel.Instance.DataModel.Services.AllCountries)
                {
                    Countries.Add(ci);
                }
                selectCountry(selCountry);
            }
        }

        /// <summary>
        /// If no entry matches, the current selection stays as it is, but the code is still kept
        /// for the next rebuild.
        /// </summary>
        private void selectCountry(string country)
        {
            selCountry = country;
            foreach (CountryInfo ci in Countries)
            {
                if (ci.cn_iso_2 == country)
                {
                    cbCountry.SelectedItem = ci;
                    break;
                }
            }
        }

        private void EditProgramInfo_Loaded(object sender, RoutedEventArgs e)
        {
            tbName.Focus();
            // The combo box is bound to the same collection, so later Clear and Add calls update
            // it in place.
            cbCountry.ItemsSource = Countries;
            loadCountries();
        }

        /// <summary>
        /// Shows the User Control and waits for user answer ok=true, cancel=false
        /// </summary>
        /// <param name="name"></param>
        /// <param name="vdir"></param>
        /// <returns></returns>
        public static bool getInfo(ref string name, ref string vdir, ref string com1, ref string com2, bool isRLV, ref string urlToVideo, bool canCountry, ref string country)
        {
            // The dialog reuses one instance from GARVATROModel, so every visible field is reset
            // here from the arguments.
            EditProgramInfo epi = GARVATROModel.Instance.EditProgramInfoControl;
            epi.tbName.Text = name;
            epi.tbVirtualDirectory.Text = vdir;
            epi.tbComment1.Text = com1;
            epi.tbComment2.Text = com2;
            epi.tbURLToVideo.Text = urlToVideo;
            epi.spRLVLink.Visibility = isRLV ? Visibility.Visible : Visibility.Collapsed;
            epi.spCountry.Visibility = canCountry ? Visibility.Visible : Visibility.Collapsed;
            // The list may not be loaded yet; the code is kept so that loadCountries can select it
            // later.
            epi.selectCountry(country);

            GARVATROModel.Instance.showModal(epi, false);
            epi.frame = new DispatcherFrame(true);
            Dispatcher.PushFrame(epi.frame);
            GARVATROModel.Instance.removeModal(epi, false);
            epi.frame = null;

            // Values are copied back even after a cancel, so callers must check the return value.
            // The country is overwritten only when a CountryInfo is selected, and the first entry
            // yields an empty code.
            name = epi.tbName.Text.Trim();
            vdir = epi.tbVirtualDirectory.Text.Trim();
            com1 = epi.tbComment1.Text.Trim();
            com2 = epi.tbComment2.Text.Trim();
            urlToVideo = epi.tbURLToVideo.Text.Trim();
            if (epi.cbCountry.SelectedItem != null && epi.cbCountry.SelectedItem is CountryInfo)
            {
                CountryInfo ci = epi.cbCountry.SelectedItem as CountryInfo;
                country = ci.cn_iso_2;
            }
            return !epi.cancel;
        }

        private void btOK_Click(object sender, RoutedEventArgs e)
        {
            // A name that is empty or only whitespace shows an error and keeps the dialog open,
            // with focus back on the name.
            if (tbName.Text.Trim() != "")
            {
                cancel = false;
                if (frame != null)
            frame.Continue = false;
            }
            else
            {
                MessageBoxControl.ShowError((string)Application.Current.Resources["Msg_EnterName"]);
                tbName.Focus();
            }
        }

        /// <summary>
        /// Ends the dialog with cancel set, so getInfo returns false.
        /// </summary>
        private void btAbort_Click(object sender, RoutedEventArgs e)
        {
            cancel = true;
            if (frame != null)
                frame.Continue = false;
        }
    }
}
