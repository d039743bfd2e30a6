/*
 * Shows a group for editing as a modal overlay and blocks the caller until the user saves or
 * cancels. The static editGroup reuses the shared control held by the online view and pushes a
 * nested dispatcher frame. The close, save and abort handlers record whether the edit was
 * cancelled and end that frame. editGroup then removes the overlay and reports the outcome.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using PELLERIX.Trace;

namespace GARVATRO
{
    public partial class EditGroupControl : UserControl
    {
        public EditGroupControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Non-null only while editGroup is waiting; the button handlers check it, so a click
        /// outside a modal session only sets cancel.
        /// </summary>
        private DispatcherFrame frame;
        private Boolean cancel=false;
        //DependencyProperty
        public EvvoVan.Group.GroupObject Group
        {
            get { return (EvvoVan.Group.GroupObject)GetValue(GroupProperty); }
            set { SetValue(GroupProperty, value); }
        }

        public static readonly DependencyProperty GroupProperty =
            DependencyProperty.Register("Group", typeof(EvvoVan.Group.GroupObject), typeof(EditGroupControl), new PropertyMetadata(null));

        public static Boolean editGroup(EvvoVan.Group.GroupObject group)
        {
            EditGroupControl egc = GARVATROModel.Instance.OnlineView.EditGroupControl;
            egc.Group = group;
            // Passing true also lets the frame exit on dispatcher shutdown; PushFrame below runs
            // the message loop here until a handler sets Continue to false.
            egc.frame = new DispatcherFrame(true);
            GARVATROModel.Instance.showModal(egc);
            Dispatcher.PushFrame(egc.frame);
            egc.frame = null;
            GARVATROModel.Instance.removeModal(egc);
            // Save leaves cancel false while Close and Abort set it true, so this is true after
            // Save ended the frame.
            return !egc.cancel;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
           
            // The template must contain PART_CloseButton and PART_Caption, since both are used
            // right away; the caption border is only stored.
            btClose = (Button)this.GetTemplateChild("PART_CloseButton");
            btClose.Click += new RoutedEventHandler(BtClose_Click);
            tbCaption = (TextBlock)this.GetTemplateChild("PART_Caption");
            tbCaption.Text = GARVATROModel.GetResource("Caption_EditGroupControl");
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
