/*
 * Hosts a dialog user control whose logic lives in a PageDialogView. The constructor builds that
 * view and binds it as the data context. The exam property and the initialization call only
 * forward to that view.
 */
namespace Cyrinor.controls
{
    using Cyrinor.database;
    using static Cyrinor.Enumeration;
    using Cyrinor.views;
    using System.Windows;
    using System.Windows.Controls;

    public partial class cntDialog : UserControl
    {
        /// <summary>
        /// This field is static, so each new cntDialog replaces the view that every instance
        /// forwards to.
        /// </summary>
        private static PageDialogView myDialogView;

        public cntDialog(SCREEN screen)
        {
            this.InitializeComponent();
            myDialogView = new PageDialogView(this);
            DataContext = myDialogView;
        }

        /// <summary>
        /// recupera seza del controllo
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // An empty size means not yet set, so only the first size change is stored.
            if (myDialogView.mySize == System.Drawing.Size.Empty)
            {
                myDialogView.mySize = new System.Drawing.Size((int)e.NewSize.Width, (int)e.NewSize.Height);
            }
        }

        public Exam Exam
        {
            get { return myDialogView.Exam; }
            set { myDialogView.Exam = value; }
        }

        /// <summary>
        /// Inizialize user control
        /// </summary>
        public void Initilization()
        {
            myDialogView.Initilization();
        }
    }
}
