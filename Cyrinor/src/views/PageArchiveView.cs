/*
 * Wraps a cntArchive control to show an exam archive: a ten-column header row of localized labels
 * above the control's ListView of exams, narrowed by a search text that matches patient id or full
 * name. Setting MySize or Exams, and each new layout size, rebuilds the header through Initialize,
 * which also reapplies the current filter, reselects the exam stored by SelectExam and refreshes
 * the count label. The search box's TextChanged and SearchButtonPressed both feed Filter, whose
 * FilterString setter writes the text back into the same search box. myCntArchive is static, so
 * every instance works on the control passed to the latest constructor call. Button enabling and
 * exam viewing are signalled through static events.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Cyrinor.controls;
using Cyrinor.database;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System;
using System.Linq;

namespace Cyrinor.views
{
    /// <summary>
    /// Raises PropertyChanged only for FilterString and DataGridCollection.
    /// </summary>
    public class PageArchiveView : ContentView, INotifyPropertyChanged
    {

        /// <summary>
        /// Holds the collection set through Exams; the same reference is also stored in
        /// _dataGridCollection by the DataGridCollection setter.
        /// </summary>
        ObservableCollection<IExam> myExams;
        /// <summary>
        /// Stored by SelectExam and reapplied as the list selection on every Initialize; setting
        /// Exams does not clear it.
        /// </summary>
        Exam myExam;

        #region Variabili private

        /// <summary>
        /// The three-argument FromArgb makes the colour fully opaque (alpha 255); each header label
        /// converts it to a Xamarin.Forms colour through FromRgba.
        /// </summary>
        private static System.Drawing.Color colorBackground = System.Drawing.Color.FromArgb(247, 94, 37);
        /// <summary>
        /// Static, so all PageArchiveView instances share it and the latest constructor call
        /// replaces it for earlier instances too.
        /// </summary>
        private static cntArchive myCntArchive = null;
        /// <summary>
        /// Starts at 0 by 0, which equals Size.Empty, so Initialize returns early until a real size
        /// arrives.
        /// </summary>
        private System.Drawing.Size mySize = new System.Drawing.Size(0, 0);

        #endregion


        #region property di gestione dati

        /// <summary>
        /// Unlike OnSizeAllocated, this setter calls Initialize even when the new size equals the
        /// old one.
        /// </summary>
        public System.Drawing.Size MySize
        {
            get
            {
                return mySize;
            }
            set
            {
                mySize = value;
                Initialize();
            }
        }

        /// <summary>
        /// DataGridCollection is set before Initialize, so _dataGridCollection and the count label
        /// already hold the new collection when Initialize assigns ItemsSource.
        /// </summary>
        public ObservableCollection<IExam> Exams
        {
            get
            {
                return myExams;
            }
            set
            {
                myExams = value;
                DataGridCollection = myExams;
                Initialize();
            }
        }
        /// <summary>
        /// Reads and writes the count label directly; later calls to Initialize or the
        /// DataGridCollection setter overwrite whatever is set here.
        /// </summary>
        public string Counter
        {
            get
            {
                return myCntArchive.lblCount.Text;
            }
            set
            {
                myCntArchive.lblCount.Text = value;
            }
        }
        #endregion

        #region Private menbers
        /// <summary>
        /// An empty string means no filter; Initialize compares against string.Empty exactly, so a
        /// whitespace-only filter still goes through Filter, which then shows the full collection.
        /// </summary>
        string _filterString = string.Empty;
        static bool _enableChange;
        ObservableCollection<IExam>
            _dataGridCollection;
        #endregion
        #region Minimum Constructor

        /// <summary>
        /// Both search events call Filter with the search box's current text rather than anything
        /// from the event arguments; the handlers are attached on every construction.
        /// </summary>
        public PageArchiveView(cntArchive control)
        {

            myCntArchive = control;

            myCntArchive.mySearch.TextChanged += (sender, e) => Filter(myCntArchive.mySearch.Text);
            myCntArchive.mySearch.SearchButtonPressed += (sender, e) => Filter(myCntArchive.mySearch.Text);

            Content = myCntArchive;
        }
        /// <summary>
        /// evento inviato per abilitare i pulsanti della Archive Page
        /// </summary>
        /// <param name="enable"></param>
        /// <param name="e"></param>
        static public event EventHandler ENABLEArchiveButtonEvent;
        /// <summary>
        /// The enable value is passed on as the event's sender, with null arguments; the static
        /// event is invoked directly, so it must have a subscriber before this is called or a
        /// NullReferenceException follows.
        /// </summary>
        public void ENABLEArchiveButton(Object enable, EventArgs e)
        {
            ENABLEArchiveButtonEvent(enable, null);
        }

        /// <summary>
        /// Only records the exam; the list selection changes on the next Initialize.
        /// </summary>
        public void SelectExam(Exam exam)
        {
            myExam = exam;
        }

        #endregion

        /// <summary>
        /// Rebuilds the header row from scratch, then restores the list source, selection, focus,
        /// placeholder and count texts.
        /// </summary>
        public void Initialize()
        {
            // Only 0 by 0 counts as empty; a size such as 0 by 5 still goes on to rebuild the
            // header.
            if (mySize == System.Drawing.Size.Empty)
                return;
            //some misure 
            int maxcol = 10;
            int maxrow = 15;

            // Height is an int, so the division is integer before widening to double: a height of
            // 700 gives 600 / 15 = 40, and a height of 110 gives 0.
            double alt = 0;
            if (mySize.Height != 0)
                alt = (mySize.Height - 100) / maxrow;
            //

            // puliamo la griglia
            myCntArchive.myHeaderGrid.Children.Clear();
            // Rows and columns are cleared along with the children so repeated calls do not pile
            // up definitions on the header grid.
            myCntArchive.myHeaderGrid.RowDefinitions.Clear();
            myCntArchive.myHeaderGrid.ColumnDefinitions.Clear();

            int col = 0;
            ColumnDefinition colDef = null;
            // One header row with the default height; every label goes into row 0 because no row
            // is set.
            RowDefinition rowDef = new RowDefinition();
            Label lab = null;
           
            // heading
            //definizione riga e colonna
            myCntArchive.myHeaderGrid.RowDefinitions.Add(rowDef);

            colDef = new ColumnDefinition();
            // All ten columns use the same star weight, so each takes a tenth of the width: a
            // 1000-wide grid gives 100 per column.
            colDef.Width = new GridLength(12.5, GridUnitType.Star);
            myCntArchive.myHeaderGrid.ColumnDefinitions.Add(colDef);

            lab = new Label();
            // The header text comes from the localization resources, so labels follow the current
            // language each time Initialize runs.
            lab.Text = Cyrinor.Localization.ResourceLocalizer.LocalizeString("pagearchiveview.patient_id");
            lab.FontSize = Device.GetNamedSize(SettingsCore.FontNamedSize, typeof(Label));
            lab.HorizontalOptions = LayoutOptions.FillAndExpand;
            lab.VerticalOptions = LayoutOptions.FillAndExpand;
            lab.TextColor = Color.White;
            lab.BackgroundColor = Color.FromRgba(colorBackground.R, colorBackground.G, colorBackground.B, colorBackground.A);
            lab.HorizontalTextAlignment = TextAlignment.Center;
            lab.VerticalTextAlignment = TextAlignment.Center;
            // Post-increment places this label in column 0 and moves col to 1; the following
            // blocks fill columns 1 to 9 in the same way.
            Grid.SetColumn(lab, col++);
            myCntArchive.myHeaderGrid.Children.Add(lab);

            colDef = new ColumnDefinition();
            colDef.Width = new GridLength(12.5, GridUnitType.Star);
            myCntArchive.myHeaderGrid.ColumnDefinitions.Add(colDef);

            lab = new Label();
            lab.Text = Cyrinor.Localization.ResourceLocalizer.LocalizeString("pagearchiveview.fullname");
            lab.FontSize = Device.GetNamedSize(SettingsCore.FontNamedSize, typeof(Label));
            lab.HorizontalOptions = LayoutOptions.FillAndExpand;
            lab.VerticalOptions = LayoutOptions.FillAndExpand;
            lab.TextColor = Color.White;
            lab.BackgroundColor = Color.FromRgba(colorBackground.R, colorBackground.G, colorBackground.B, colorBackground.A);
            lab.HorizontalTextAlignment = TextAlignment.Center;
            lab.VerticalTextAlignment = TextAlignment.Center;
            Grid.SetColumn(lab, col++);
            myCntArchive.myHeaderGrid.Children.Add(lab);

            colDef = new ColumnDefinition();
            colDef.Width = new GridLength(12.5, GridUnitType.Star);
            myCntArchive.myHeaderGrid.ColumnDefinitions.Add(colDef);

            lab = new Label();
            lab.Text = Cyrinor.Localization.ResourceLocalizer.LocalizeString("pagearchiveview.birthdate_complete");
            lab.FontSize = Device.GetNamedSize(SettingsCore.FontNamedSize, typeof(Label));
            lab.HorizontalOptions = LayoutOptions.FillAndExpand;
            lab.VerticalOptions = LayoutOptions.FillAndExpand;
            lab.TextColor = Color.White;
            lab.BackgroundColor = Color.FromRgba(colorBackground.R, colorBackground.G, colorBackground.B, colorBackground.A);
            lab.HorizontalTextAlignment = TextAlignment.Center;
            lab.VerticalTextAlignment = TextAlignment.Center;
            Grid.SetColumn(lab, col++);
            myCntArchive.myHeaderGrid.Children.Add(lab);

            colDef = new ColumnDefinition();
            colDef.Width = new GridLength(12.5, GridUnitType.Star);
            myCntArchive.myHeaderGrid.ColumnDefinitions.Add(colDef);

            lab = new Label();
            lab.Text = Cyrinor.Localization.ResourceLocalizer.LocalizeString("pagearchiveview.gender");
            lab.FontSize = Device.GetNamedSize(SettingsCore.FontNamedSize, typeof(Label));
            lab.HorizontalOptions = LayoutOptions.FillAndExpand;
            lab.VerticalOptions = LayoutOptions.FillAndExpand;
            lab.TextColor = Color.White;
            lab.BackgroundColor = Color.FromRgba(colorBackground.R, colorBackground.G, colorBackground.B, colorBackground.A);
            lab.HorizontalTextAlignment = TextAlignment.Center;
            lab.VerticalTextAlignment = TextAlignment.Center;
            Grid.SetColumn(lab, col++);
            myCntArchive.myHeaderGrid.Children.Add(lab);

            colDef = new ColumnDefinition();
            colDef.Width = new GridLength(12.5, GridUnitType.Star);
            myCntArchive.myHeaderGrid.ColumnDefinitions.Add(colDef);
            
            lab = new Label();
            lab.Text = Cyrinor.Localization.ResourceLocalizer.LocalizeString("pagearchiveview.stat");
            lab.FontSize = Device.GetNamedSize(SettingsCore.FontNamedSize, typeof(Label));
            lab.HorizontalOptions = LayoutOptions.FillAndExpand;
            lab.VerticalOptions = LayoutOptions.FillAndExpand;
            lab.TextColor = Color.White;
            lab.BackgroundColor = Color.FromRgba(colorBackground.R, colorBackground.G, colorBackground.B, colorBackground.A);
            lab.HorizontalTextAlignment = TextAlignment.Center;
            lab.VerticalTextAlignment = TextAlignment.Center;
            Grid.SetColumn(lab, col++);
            myCntArchive.myHeaderGrid.Children.Add(lab);

            colDef = new ColumnDefinition();
            colDef.Width = new GridLength(12.5, GridUnitType.Star);
            myCntArchive.myHeaderGrid.ColumnDefinitions.Add(colDef);

            lab = new Label();
            lab.Text = Cyrinor.Localization.ResourceLocalizer.LocalizeString("pagearchiveview.trasmitted");
            lab.FontSize = Device.GetNamedSize(SettingsCore.FontNamedSize, typeof(Label));
            lab.HorizontalOptions = LayoutOptions.FillAndExpand;
            lab.VerticalOptions = LayoutOptions.FillAndExpand;
            lab.TextColor = Color.White;
            lab.BackgroundColor = Color.FromRgba(colorBackground.R, colorBackground.G, colorBackground.B, colorBackground.A);
            lab.HorizontalTextAlignment = TextAlignment.Center;
            lab.VerticalTextAlignment = TextAlignment.Center;
            Grid.SetColumn(lab, col++);
            myCntArchive.myHeaderGrid.Children.Add(lab);

            colDef = new ColumnDefinition();
            colDef.Width = new GridLength(12.5, GridUnitType.Star);
            myCntArchive.myHeaderGrid.ColumnDefinitions.Add(colDef);

            lab = new Label();
            lab.Text = Cyrinor.Localization.ResourceLocalizer.LocalizeString("pagearchiveview.confirmed");
            lab.FontSize = Device.GetNamedSize(SettingsCore.FontNamedSize, typeof(Label));
            lab.HorizontalOptions = LayoutOptions.FillAndExpand;
            lab.VerticalOptions = LayoutOptions.FillAndExpand;
            lab.TextColor = Color.White;
            lab.BackgroundColor = Color.FromRgba(colorBackground.R, colorBackground.G, colorBackground.B, colorBackground.A);
            lab.HorizontalTextAlignment = TextAlignment.Center;
            lab.VerticalTextAlignment = TextAlignment.Center;
            Grid.SetColumn(lab, col++);
            myCntArchive.myHeaderGrid.Children.Add(lab);

            colDef = new ColumnDefinition();
            colDef.Width = new GridLength(12.5, GridUnitType.Star);
            myCntArchive.myHeaderGrid.ColumnDefinitions.Add(colDef);

            lab = new Label();
            lab.Text = Cyrinor.Localization.ResourceLocalizer.LocalizeString("pagearchiveview.exam_date");
            lab.FontSize = Device.GetNamedSize(SettingsCore.FontNamedSize, typeof(Label));
            lab.HorizontalOptions = LayoutOptions.FillAndExpand;
            lab.VerticalOptions = LayoutOptions.FillAndExpand;
            lab.TextColor = Color.White;
            lab.BackgroundColor = Color.FromRgba(colorBackground.R, colorBackground.G, colorBackground.B, colorBackground.A);
            lab.HorizontalTextAlignment = TextAlignment.Center;
            lab.VerticalTextAlignment = TextAlignment.Center;
            Grid.SetColumn(lab, col++);
            myCntArchive.myHeaderGrid.Children.Add(lab);

            colDef = new ColumnDefinition();
            colDef.Width = new GridLength(12.5, GridUnitType.Star);
            myCntArchive.myHeaderGrid.ColumnDefinitions.Add(colDef);

            lab = new Label();
            lab.Text = Cyrinor.Localization.ResourceLocalizer.LocalizeString("pagearchiveview.connectivity");
            lab.FontSize = Device.GetNamedSize(SettingsCore.FontNamedSize, typeof(Label));
            lab.HorizontalOptions = LayoutOptions.FillAndExpand;
            lab.VerticalOptions = LayoutOptions.FillAndExpand;
            lab.TextColor = Color.White;
            lab.BackgroundColor = Color.FromRgba(colorBackground.R, colorBackground.G, colorBackground.B, colorBackground.A);
            lab.HorizontalTextAlignment = TextAlignment.Center;
            lab.VerticalTextAlignment = TextAlignment.Center;
            Grid.SetColumn(lab, col++);
            myCntArchive.myHeaderGrid.Children.Add(lab);

            colDef = new ColumnDefinition();
            colDef.Width = new GridLength(12.5, GridUnitType.Star);
            myCntArchive.myHeaderGrid.ColumnDefinitions.Add(colDef);

            lab = new Label();
            lab.Text = Cyrinor.Localization.ResourceLocalizer.LocalizeString("pagearchiveview.ecg_is_filtered");
            lab.FontSize = Device.GetNamedSize(SettingsCore.FontNamedSize, typeof(Label));
            lab.HorizontalOptions = LayoutOptions.FillAndExpand;
            lab.VerticalOptions = LayoutOptions.FillAndExpand;
            lab.TextColor = Color.White;
            lab.BackgroundColor = Color.FromRgba(colorBackground.R, colorBackground.G, colorBackground.B, colorBackground.A);
            lab.HorizontalTextAlignment = TextAlignment.Center;
            lab.VerticalTextAlignment = TextAlignment.Center;
            // The last header label takes column 9, leaving col at 10, which matches the ten
            // column definitions added above.
            Grid.SetColumn(lab, col++);
            myCntArchive.myHeaderGrid.Children.Add(lab);

            //--------Lista Pazienti-----------

            if (_filterString == string.Empty)
                myCntArchive.myDataGrid.ItemsSource = _dataGridCollection;
            else
                Filter(_filterString);

            // ItemsSource is reset just above while no filter is set; otherwise the active filter
            // is reapplied to the current collection. The exam stored by SelectExam is then
            // reselected.
            myCntArchive.myDataGrid.SelectedItem = myExam;
            // Only a non-null selection fires the enable event, and here it always passes true; a
            // null selection raises nothing.
            if (myCntArchive.myDataGrid.SelectedItem != null)
                ENABLEArchiveButton(true, null);
            // Focus goes to the list after the selection is restored.
            myCntArchive.myDataGrid.Focus();

            myCntArchive.mySearch.Placeholder = Cyrinor.Localization.ResourceLocalizer.LocalizeString("pagearchiveview.cptSearch");
            myCntArchive.cptCount.Text = Cyrinor.Localization.ResourceLocalizer.LocalizeString("pagearchiveview.exams_count");//Exams count
            // The count shown is the size of the whole collection, not of the filtered rows; a
            // null collection leaves the previous text.
            if (myExams != null)
                myCntArchive.lblCount.Text = myExams.Count.ToString();

            return;
        }


        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string property)
        {
            // Without subscribers PropertyChanged is null, so the check avoids invoking a null
            // delegate.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// The setter notifies first, then mirrors the value into the search box through
        /// FilterCollection.
        /// </summary>
        public string FilterString
        {
            get { return _filterString; }
            set
            {
                _filterString = value;
                NotifyPropertyChanged("FilterString");
                FilterCollection();
            }
        }

        /// <summary>
        /// FilterString is set before the list is refreshed, so the search box text and the stored
        /// filter agree before ItemsSource changes.
        /// </summary>
        public void Filter(string filter)
        {
            FilterString = filter;
            myCntArchive.myDataGrid.BeginRefresh();

            // Null, empty or whitespace-only filters show the whole collection.
            if (string.IsNullOrWhiteSpace(filter))
            {
                myCntArchive.myDataGrid.ItemsSource = _dataGridCollection;
            }
            else
            {
                // Case-insensitive substring test on either field: filter "AB" keeps an exam with
                // PatientId "xab12" or FullName "Abel". The non-short-circuit | evaluates both
                // sides, so a null PatientId or FullName throws, and a null _dataGridCollection
                // makes Where throw ArgumentNullException. ItemsSource gets a lazy query, not an
                // ObservableCollection.
                myCntArchive.myDataGrid.ItemsSource = _dataGridCollection.Where(x => x.PatientId.ToLowerInvariant().Contains(filter.ToLowerInvariant()) | x.FullName.ToLowerInvariant().Contains(filter.ToLowerInvariant()));
            }
            myCntArchive.myDataGrid.EndRefresh();
        }

        /// <summary>
        /// The text is copied back into the search box only once a collection exists.
        /// </summary>
        private void FilterCollection()
        {
            if (_dataGridCollection != null)
            {
                myCntArchive.mySearch.Text = _filterString;
            }
        }

        static public event EventHandler VIEWEXAMEvent;
        /// <summary>
        /// The tapped item is not passed on; subscribers must read the selection themselves, and
        /// the static event needs a subscriber or the call throws.
        /// </summary>
        public void ItemTapped(object sender, ItemTappedEventArgs e)
        {
            VIEWEXAMEvent(this, new EventArgs());
        }

        public ObservableCollection<IExam> DataGridCollection

        {
            get { return _dataGridCollection; }
            // A null value is stored but leaves the previous count text in place.
            set
            {
                _dataGridCollection = value;
                if ((value != null))
                {
                    myCntArchive.lblCount.Text = value.Count.ToString();
                }
                NotifyPropertyChanged("DataGridCollection");
            }
        }

        private object MoveToNextUIElement()
        {
            return null;
        }

        /// <summary>
        /// Exposes the wrapped control's ListView, which SelectedItems also reads through.
        /// </summary>
        public ListView myDataGrid
        {
            get { return myCntArchive.myDataGrid; }
        }

        public object SelectedItem
        {
            // Returns the list's current selection, or null when there is no list or no selection.
            get
            {
                if (myCntArchive.myDataGrid == null) return null;
                if (myCntArchive.myDataGrid.SelectedItem == null) return null;
                else return myCntArchive.myDataGrid.SelectedItem;
            }
        }

        /// <summary>
        /// Wraps the single selection in a one-item list; the cast throws InvalidCastException if
        /// the selected item is an IExam that is not an Exam.
        /// </summary>
        public IList<Exam> SelectedItems
        {
            get
            {
                if (myDataGrid == null) return null;
                if (myDataGrid.SelectedItem == null) return null;

                else return new List<Exam>() { (Exam)myDataGrid.SelectedItem };
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Xamarin.Forms reports -1 before a real layout, so those calls are ignored.
            if ((width == -1) || (height == -1)) return;
            // The cast truncates: 1024.7 by 600.2 becomes 1024 by 600.
            System.Drawing.Size s = new System.Drawing.Size((int)width, (int)height);

            
           
            if (s == System.Drawing.Size.Empty)
                return;
            // Repeated layouts with the same truncated size skip the rebuild.
            if (mySize == s)
                return;
            // The field is set directly rather than through MySize, so Initialize runs once here
            // instead of twice.
            mySize = s;
            Initialize();

        }
    }



}
