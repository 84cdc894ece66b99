/*
 * Hosts the acquired-exam view: the constructor builds a PageAcquiredView tied to this control and
 * makes it the binding source, and the Exam setter and both mouse handlers only forward to that
 * view.
 */
using Cyrinor.database;
using Cyrinor.views;
using System.Windows.Controls;
using System.Windows.Input;

namespace Cyrinor.controls
{
    /// <summary>
    /// Logica di interazione per cntAcquired.xaml
    /// </summary>
    public partial class cntAcquired : UserControl
    {
        /// <summary>
        /// Static, so each new instance replaces the view that every instance forwards to.
        /// </summary>
        public static PageAcquiredView myPageAcquiredView;
        public cntAcquired()
        {
            InitializeComponent();
            myPageAcquiredView = new PageAcquiredView(this);
            this.DataContext = myPageAcquiredView;
        }
        public Exam Exam { set { myPageAcquiredView.Exam = value; } }

        private void GridRevision_MouseDown(object sender, MouseButtonEventArgs e)
        {
            myPageAcquiredView.GridRevision_MouseDown(sender, e);
        }

        private void GridId_MouseDown(object sender, MouseButtonEventArgs e)
        {
            myPageAcquiredView.GridId_MouseDown(sender, e);
        }
    }
}
