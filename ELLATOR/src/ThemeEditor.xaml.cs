/*
 * Shows a modal theme editor that lists three built-in color themes plus the themes read from the
 * database, and lets the user copy, edit, rename and delete them. OpenEditor fills the list and
 * preselects the theme with a matching ID. It then shows the control as a modal and blocks in a
 * nested dispatcher frame, which the close button ends. The control switches between a selection
 * mode (theme list enabled, color grid and name box disabled) and an editing mode (the reverse).
 * Selecting a theme loads its colors into GARVATROModel.Instance.Colors, and SaveTheme later reads
 * them back from there.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace GARVATRO
{
    /// <summary>
    /// Interaktionslogik für ThemeEditor.xaml
    /// </summary>
    public partial class ThemeEditor : UserControl
    {
        /// <summary>
        /// Set only while OpenEditor is blocked inside PushFrame; at other times it is null, which
        /// BtClose_Click checks before using it.
        /// </summary>
        private DispatcherFrame frame;
        /// <summary>
        /// Backing list for cbThemes. It is changed in place, so every change needs Items.Refresh
        /// before the combo box shows it.
        /// </summary>
        private List<GARVATROColorTheme> themes = new List<GARVATROColorTheme>();

		Button btClose;
		TextBlock tbCaption;
		Border bCaptionBorder;

        public ThemeEditor()
        {
            InitializeComponent();

        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

			// The template must provide these named parts, because the casts and the event
			// subscription assume they exist.
			this.btClose = (Button)this.GetTemplateChild("PART_CloseButton");
            this.btClose.Click += new RoutedEventHandler(this.BtClose_Click);

			this.tbCaption = (TextBlock)this.GetTemplateChild("PART_Caption");
            this.tbCaption.Text = GARVATROModel.GetResource("Caption_ThemeEditor");

			this.bCaptionBorder = (Border)this.GetTemplateChild("PART_CaptionBorder");
        }
		private void BtClose_Click(System.Object sender, System.Windows.RoutedEventArgs e)
		{
            // In selection mode nothing is pending, so the editor closes without saving. In
            // editing mode the short-circuit runs SaveTheme, and the editor closes only if the
            // save succeeds.
            if (spThemeSelection.IsEnabled || SaveTheme(cbThemes.SelectedItem as GARVATROColorTheme))
            {
                gridColorEditor.IsEnabled = false;
                spThemeSelection.IsEnabled = true;
                tbThemeName.IsEnabled = false;

                // Clearing Continue makes Dispatcher.PushFrame in OpenEditor return.
                if (frame != null)
                    frame.Continue = false;
            }
            else
            {
                GARVATRO.Controls.MessageBoxControl.ShowError(GARVATROModel.GetResource("Msg_ThemeCaption"), GARVATROModel.GetResource("Msg_ThemeFailedSave"));
            }
		}

        private void FillThemes()
        {
            themes.Clear();

            // The built-in themes are added first, so index 0 is the default theme, which
            // BtDelTheme_Click selects after a deletion.
            themes.Add(GARVATROColorTheme.GetDefaultTheme());
            themes.Add(GARVATROColorTheme.GetPinkTheme());
            themes.Add(GARVATROColorTheme.GetRedTheme());

            foreach (GARVATRO.Database.Theme t in GARVATRO.Database.DB.Instance.getThemes(3))
            {
                themes.Add(GARVATROColorTheme.FromDBTheme(t));
            }

            // ItemsSource stays the same list instance, so Refresh is needed for the combo box to
            // see the new contents.
            cbThemes.ItemsSource = themes;
            cbThemes.Items.Refresh();
        }

        /// <summary>
        /// Blocks until the editor is closed, then returns the current selection. selectedTheme
        /// must not be null; if no ID matches, the previous selection stays.
        /// </summary>
        public static GARVATROColorTheme OpenEditor(GARVATROColorTheme selectedTheme)
		{
            ThemeEditor editor = GARVATROModel.Instance.ThemeEditorControl;

            editor.FillThemes();

            foreach (GARVATROColorTheme theme in editor.themes)
            {
                if (theme.ID == selectedTheme.ID)
                {
                    editor.cbThemes.SelectedItem = theme;
                    break;
                }
            }

            editor.gridColorEditor.IsEnabled = false;
            editor.tbThemeName.IsEnabled = false;
            editor.spThemeSelection.IsEnabled = true;

            GARVATROModel.Instance.showModal(editor, false);

			// PushFrame runs a nested message loop, so the UI keeps working while this call waits
			// for BtClose_Click.
			editor.frame = new DispatcherFrame(true);
			Dispatcher.PushFrame(editor.frame);

            GARVATROModel.Instance.removeModal(editor, false);

			editor.frame = null;

            return editor.cbThemes.SelectedItem as GARVATROColorTheme;
		}

        private void CbThemes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            GARVATROColorTheme theme = cbThemes.SelectedItem as GARVATROColorTheme;

            if (theme != null)
            {
                GARVATROModel.Instance.Colors.LoadTheme(theme);
                tbThemeName.Text = theme.Name;

                // Only themes with a positive ID are stored records; an unsaved copy (ID -1) can
                // be neither edited nor deleted.
                btEditTheme.IsEnabled = theme.ID > 0;
                btDelTheme.IsEnabled = btEditTheme.IsEnabled;
            }
        }

        private bool SaveTheme(GARVATROColorTheme theme)
        {
            // The name must contain a character other than whitespace; for example "   " fails,
            // and the editor stays open with an error.
            if (theme != null && !string.IsNullOrEmpty(tbThemeName.Text) && tbThemeName.Text.Trim() != "")
            {
                theme.Name = tbThemeName.Text;
                // Copies the colors currently held by the shared model back into the theme.
                GARVATROModel.Instance.Colors.FillTheme(ref theme);

                GARVATRO.Database.Theme dbTheme = GARVATROColorTheme.ToDBTheme(theme);
                dbTheme.Store();

                // Rebuilds the theme from the stored record so the list entry reflects what was
                // saved.
                GARVATROColorTheme store = GARVATROColorTheme.FromDBTheme(dbTheme);

                bool wasEdited = false;
                // Any entry with the same ID is replaced; if none matches, the stored theme is
                // appended.
                for (int i = 0; i < themes.Count; i++)
                {
                    if (themes[i].ID == store.ID)
                    {
                        themes[i] = store;
                        wasEdited = true;
                    }
                }

                if (!wasEdited)
                    themes.Add(store);

                cbThemes.Items.Refresh();
                cbThemes.SelectedItem = store;
                return true;
            }

            return false;
        }

        private void BtNewTheme_Click(object sender, RoutedEventArgs e)
        {
            GARVATROColorTheme selectedTheme = cbThemes.SelectedItem as GARVATROColorTheme;
            GARVATROColorTheme newTheme = new GARVATROColorTheme();
            // Requires a selected theme; its colors are copied entry by entry into the new theme's
            // own collection.
            newTheme.Name = string.Format(GARVATROModel.GetResource("ThemeCopyOf"), selectedTheme.Name);
            // ID -1 marks a theme that has not been stored yet.
            newTheme.ID = -1;

            foreach (var c in selectedTheme.Colors)
            {
                newTheme.Colors[c.Key] = c.Value;
            }

            themes.Add(newTheme);
            cbThemes.Items.Refresh();
            cbThemes.SelectedItem = newTheme;

            // Switches straight into editing mode for the new copy.
            gridColorEditor.IsEnabled = true;
            spThemeSelection.IsEnabled = false;
            tbThemeName.IsEnabled = true;
        }

        private void TbThemeName_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (tbThemeName.Text == null || tbThemeName.Text.Trim() == "")
            {
                // Marks the same empty or whitespace-only name that SaveTheme rejects.
                borderNameError.BorderBrush = Brushes.Red;
            }
            else
            {
                borderNameError.BorderBrush = Brushes.Transparent;
            }
        }

        private void BtEditTheme_Click(object sender, RoutedEventArgs e)
        {
            gridColorEditor.IsEnabled = true;
            spThemeSelection.IsEnabled = false;
            tbThemeName.IsEnabled = true;
        }

        private void BtDelTheme_Click(object sender, RoutedEventArgs e)
        {
            GARVATROColorTheme selectedTheme = cbThemes.SelectedItem as GARVATROColorTheme;

            if (selectedTheme != null && selectedTheme.ID > 0)
            {
                // Reads the record again and deletes it only if it still exists and the user
                // answers Yes.
                GARVATRO.Database.Theme theme = GARVATRO.Database.DB.Instance.getTheme(selectedTheme.ID);

                if (theme != null &&
                    GARVATRO.Controls.MessageBoxControl.Question(GARVATROModel.GetResource("Msg_ThemeCaption"), string.Format(GARVATROModel.GetResource("Msg_ThemeDelete"), selectedTheme.Name), true)
                    == GARVATRO.Controls.MessageBoxControl.MessageResult.Yes)
                {
                    theme.Delete();
                    // Rebuilds the list from scratch, then falls back to the default theme at
                    // index 0.
                    this.FillThemes();
                    cbThemes.SelectedIndex = 0;
                }
            }
        }
    }
}
