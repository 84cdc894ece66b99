namespace Cyrinor.controls
{
    using Cyrinor.database;
    using Cyrinor.views;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Xamarin.Forms;

    public partial class cntArchive : ContentView
    {
        /// <summary>
        /// The view that shows this control (it takes the control as its Content).
        /// </summary>
        private PageArchiveView myArchiveView { get { return (PageArchiveView)Parent; } }

        public cntArchive()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Archived exams
        /// </summary>
        public ObservableCollection<IExam> Exams
        {
            get { return myArchiveView.Exams; }
            set { myArchiveView.Exams = value; }
        }

        private void UserControl_SizeChanged(object sender, EventArgs e)
        {
            if (myArchiveView.MySize == System.Drawing.Size.Empty)
            {
                myArchiveView.MySize = new System.Drawing.Size((int)Width, (int)Height);
            }
        }

        public void Initialize()
        {
            myArchiveView.Initialize();
        }

        public void SelectExam(Exam exam)
        {
            myArchiveView.SelectExam(exam);
        }

        /// <summary>
        /// Returns current Selected Exams
        /// </summary>
        public IList<Exam> SelectedItems
        {
            get
            {
                // Returns null, not an empty list, when nothing is selected.
                if (myDataGrid == null || myDataGrid.SelectedItem == null)
                    return null;
                return new List<Exam>() { (Exam)myDataGrid.SelectedItem };
            }
        }

        /// <summary>
        /// Returns current Selected Exam
        /// </summary>
        public Exam SelectedItem
        {
            get
            {
                if (myDataGrid == null || myDataGrid.SelectedItem == null)
                    return null;
                return (Exam)myDataGrid.SelectedItem;
            }
        }

        private void SelectRow(object sender, object row)
        {
            // A cleared selection yields null and leaves the archive button unchanged.
            if (row == null)
                return;
            myArchiveView.ENABLEArchiveButton(true, null);
        }

        private void myDataGrid_MouseUp(object sender, SelectedItemChangedEventArgs e)
        {
            SelectRow(sender, e.SelectedItem);
        }

        public void Filter(string Filter)
        {
            myArchiveView.FilterString = Filter;
        }

        /// <summary>
        /// The row tapped last: a second tap on it is the double click that opens the exam; the
        /// first one selects it.
        /// </summary>
        private object _tappedItem;

        private void myDataGrid_MouseDoubleClick(object sender, ItemTappedEventArgs e)
        {
            if (e.Item != null && e.Item == _tappedItem)
            {
                myArchiveView.ItemTapped(sender, e);
            }
            _tappedItem = e.Item;
        }
    }
}
