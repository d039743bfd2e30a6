/*
 * Team counterpart of the group editor: displays a team in a modal overlay and holds the caller in
 * a nested dispatcher frame until Save, Abort or the close button ends it. editTeam works on the
 * control instance owned by the online view, and the cancel flag written by the button handlers
 * becomes its returned result.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using PELLERIX.Trace;
using System.Windows.Threading;

namespace GARVATRO
{
    public partial class EditTeamControl : UserControl
    {
        /// <summary>
        /// Exists only for the duration of editTeam and is cleared once PushFrame returns.
        /// </summary>
        private DispatcherFrame frame;
        /// <summary>
        /// Written by each closing handler just before it ends the frame; editTeam returns its
        /// negation.
        /// </summary>
        private Boolean cancel = false;
        public EditTeamControl()
        {
            InitializeComponent();
        }
        //DependencyProperty
        public EvvoVan.Team.TeamObject Team
        {
            get { return (EvvoVan.Team.TeamObject)GetValue(TeamProperty); }
            set { SetValue(TeamProperty, value); }
        }

        public static readonly DependencyProperty TeamProperty =
            DependencyProperty.Register("Team", typeof(EvvoVan.Team.TeamObject), typeof(EditTeamControl), new PropertyMetadata(null));

        public static Boolean editTeam(EvvoVan.Team.TeamObject team)
        {
            EditTeamControl etc=GARVATROModel.Instance.OnlineView.EditTeamControl;
            etc.Team = team;
            etc.frame = new DispatcherFrame(true);
            GARVATROModel.Instance.showModal(etc);
            Dispatcher.PushFrame(etc.frame);
            // Cleared before the overlay is removed, so a later click no longer touches a finished
            // frame.
            etc.frame = null;
            GARVATROModel.Instance.removeModal(etc);
            return !etc.cancel;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
           
            // A template lacking PART_CloseButton or PART_Caption would fail here, because both
            // are used immediately after lookup.
            btClose = (Button)this.GetTemplateChild("PART_CloseButton");
            btClose.Click += new RoutedEventHandler(BtClose_Click);
            tbCaption = (TextBlock)this.GetTemplateChild("PART_Caption");
            tbCaption.Text = GARVATROModel.GetResource("Caption_EditTeamControl");
            bCaptionBorder = (Border)this.GetTemplateChild("PART_CaptionBorder");
        }

        Button btClose;
        TextBlock tbCaption;
        Border bCaptionBorder;

        void BtClose_Click(object sender, RoutedEventArgs e)
        {
            cancel = true;
            if (frame != null)
                frame.Continue = false;
        }

        private void btSave_Click(object sender, RoutedEventArgs e)
        {
            cancel = false;
            if (frame != null)
                frame.Continue = false;
        }

        private void btAbort_Click(object sender, RoutedEventArgs e)
        {
            cancel = true;
            if (frame != null)
                frame.Continue = false;            
        }
    }
}
