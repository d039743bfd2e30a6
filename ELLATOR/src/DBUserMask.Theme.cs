/*
 * Applies the colour theme chosen in cbTheme at once and opens the theme editor. Afterwards it
 * rebuilds the theme list and reselects by ID: the editor's result if it returned one, otherwise
 * the previous selection.
 */
using System.Windows;
using System.Windows.Controls;

namespace GARVATRO
{
    public partial class DBUserMask
    {

        private void CbTheme_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var selected = (cbTheme.SelectedItem as GARVATROColorTheme);

            if (selected != null)
            {
                GARVATROModel.Instance.Colors.LoadTheme(selected);
            }
        }

        private void BtThemeEditor_Click(object sender, RoutedEventArgs e)
        {
            var selected = (cbTheme.SelectedItem as GARVATROColorTheme);
            var result = ThemeEditor.OpenEditor(selected);

            // The list is rebuilt before selecting, so that a theme just saved in the editor is
            // present. Selection then matches by ID, not by object.
            FillThemes();

            if (result != null)
            {
                SelectTheme(result.ID);
            }
            else if (selected != null)
            {
                SelectTheme(selected.ID);
            }
        }
    }
}
