/*
 * Hosts the full-screen layout of a training value card; the code only builds the layout defined
 * in its markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using GARVATRO.DataModel;

namespace GARVATRO
{
    /// <summary>
    /// Interaktionslogik für TrainingUserStatusItemFullscreen.xaml
    /// </summary>
    public partial class TrainingUserStatusItemFullscreen : UserControl
    {
        public TrainingUserStatusItemFullscreen()
        {
            InitializeComponent();
        }
    }
}
