namespace Cyrinor.controls
{
    using Cyrinor.database;
    using Cyrinor.views;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    public partial class cntWorkingList : UserControl
    {
        /// <summary>
        /// Static, so all working list instances share the view from the newest one.
        /// </summary>
        private static PageWorkingListView myWorkingListView;

        public cntWorkingList()
        {
            this.InitializeComponent();
            myWorkingListView = new PageWorkingListView(this);
            DataContext = myWorkingListView;
        }

        /// <summary>
        /// Return list of exams
        /// </summary>
        public List<IExam> WorkingList
        {
            get { return myWorkingListView.WorkingList; }
            set { myWorkingListView.WorkingList = value; }
        }

        /// <summary>
        /// recupera seza del controllo
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Records the first non-empty size only; later resizes are ignored.
            if (myWorkingListView.MySize == System.Drawing.Size.Empty)
            {
                // Width and height are truncated to whole pixels by the int cast.
                myWorkingListView.MySize = new System.Drawing.Size((int)e.NewSize.Width, (int)e.NewSize.Height);
            }
        }

        /// <summary>
        /// Refresh working list grigh
        /// </summary>
        public void Refresh()
        {
            myWorkingListView.Refresh();
        }

        /// <summary>
        /// Set Full network Exam with ID matching
        /// </summary>
        /// <param name="exam">exam to match</param>
        public void SelectExam(Exam exam)
        {
            myWorkingListView.SelectExam(exam);
        }

        /// <summary>
        /// Returns current Selected Exam
        /// </summary>
        public object SelectedItem
        {
            get { return myWorkingListView.SelectedItem; }
        }

        private void SelectRow(object sender, DependencyObject dependency)
        {
            DataGridRow row = ItemsControl.ContainerFromElement((DataGrid)sender, dependency) as DataGridRow;
        }

        private void myDataGrid_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SelectRow(sender, e.OriginalSource as DependencyObject);
        }

        private void myDataGrid_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            SelectRow(sender, e.OriginalSource as DependencyObject);
        }

        private void myDataGrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            myWorkingListView.myDataGrid_MouseDoubleClick(sender, e);
        }
    }
}
