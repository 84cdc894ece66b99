namespace Cyrinor.controls
{
    using Cyrinor.database;
    using Cyrinor.views;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public partial class cntArchive : UserControl
    {
        /// <summary>
        /// Static, shared by all archive instances; the last constructor wins.
        /// </summary>
        private static PageArchiveView myArchiveView;

        /// <summary>
        /// Static and shared with Touch.Hold. It is reset on each press and set by vertical
        /// scrolling.
        /// </summary>
        public static bool isScrollChanged;

        public cntArchive()
        {
            this.InitializeComponent();
            myArchiveView = new PageArchiveView(this);
            DataContext = myArchiveView;
        }

        /// <summary>
        /// Archived exams
        /// </summary>
        public ObservableCollection<IExam> Exams
        {
            get { return myArchiveView.Exams; }
            set { myArchiveView.Exams = value; }
        }

        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (myArchiveView.MySize == System.Drawing.Size.Empty)
            {
                myArchiveView.MySize = new System.Drawing.Size((int)e.NewSize.Width, (int)e.NewSize.Height);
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
                return myDataGrid.SelectedItems.Cast<Exam>().ToList();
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

        private void SelectRow(object sender, DependencyObject dependency)
        {
            // Clicks that do not land inside a row, such as on headers or empty space, yield null
            // and leave the archive button unchanged.
            DataGridRow row = ItemsControl.ContainerFromElement((DataGrid)sender, dependency) as DataGridRow;
            if (row == null)
                return;
            myArchiveView.ENABLEArchiveButton(true, null);
        }

        private void myDataGrid_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SelectRow(sender, e.OriginalSource as DependencyObject);
        }

        private void myDataGrid_TouchDown(object sender, System.Windows.Input.TouchEventArgs e)
        {
            SelectRow(sender, e.OriginalSource as DependencyObject);
        }

        /// <summary>
        /// Long press toggles the selection of the pressed row
        /// </summary>
        private new async void PreviewMouseDown(object sender, System.Windows.Input.InputEventArgs e)
        {
            // Cleared before waiting, so only scrolling during this press cancels the long press.
            isScrollChanged = false;
            // A press held for 700 ms without release or vertical scroll toggles the row under the
            // pointer.
            if (await Touch.Hold((DataGrid)sender, TimeSpan.FromMilliseconds(700)))
            {
                DataGridRow row = GetVisualParentByType((FrameworkElement)e.OriginalSource, typeof(DataGridRow)) as DataGridRow;
                if (row == null)
                    return;
                row.IsSelected = !row.IsSelected;
                // Setting Handled after the await may not stop routing that already happened while
                // the hold was pending.
                e.Handled = true;
            }
        }

        public void Filter(string Filter)
        {
            myArchiveView.FilterString = Filter;
        }

        private void myDataGrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            myArchiveView.myDataGrid_MouseDoubleClick(sender, e);
        }

        /// <summary>
        /// Returns the first visual ancestor (or the object itself) of the given type
        /// </summary>
        public static DependencyObject GetVisualParentByType(DependencyObject startObject, Type type)
        {
            DependencyObject parent = startObject;
            // The walk includes the start object itself; it returns null if no ancestor matches.
            while (parent != null && !type.IsInstanceOfType(parent))
            {
                parent = VisualTreeHelper.GetParent(parent);
            }
            return parent;
        }

        private void myDataGrid_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Horizontal scrolling leaves the flag false, so it does not cancel a long press.
            isScrollChanged = e.VerticalChange != 0;
        }
    }
}
