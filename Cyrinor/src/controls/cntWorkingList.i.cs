namespace Cyrinor.controls
{
    using Cyrinor.database;
    using Cyrinor.views;
    using System.Collections.Generic;
    using System;
    using Xamarin.Forms;

    public partial class cntWorkingList : ContentView
    {
        /// <summary>
        /// The view that shows this control (it takes the control as its Content).
        /// </summary>
        private PageWorkingListView myWorkingListView { get { return (PageWorkingListView)Parent; } }

        public cntWorkingList()
        {
            this.InitializeComponent();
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
        private void UserControl_SizeChanged(object sender, EventArgs e)
        {
            // Records the first non-empty size only; later resizes are ignored.
            if (myWorkingListView.MySize == System.Drawing.Size.Empty)
            {
                // Width and height are truncated to whole pixels by the int cast.
                myWorkingListView.MySize = new System.Drawing.Size((int)Width, (int)Height);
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

        /// <summary>
        /// The row tapped last: a second tap on it is the double click that takes the item; the
        /// first one selects it.
        /// </summary>
        private object _tappedItem;

        private void myDataGrid_MouseDoubleClick(object sender, ItemTappedEventArgs e)
        {
            if (e.Item != null && e.Item == _tappedItem)
            {
                myWorkingListView.myDataGrid_MouseDoubleClick(sender, e);
            }
            _tappedItem = e.Item;
        }
    }
}
