/*
 * Displays a list of exams in a cntWorkingList control, with a header grid of five localized
 * column titles above a ListView fed from DataGridCollection. Setting WorkingList, setting MySize,
 * or a real change in allocated size all lead to Refresh. Refresh rebuilds the header, picks a row
 * height from the stored size, rebinds the list and reselects the exam last passed to SelectExam.
 * The control is kept in a static field, so every instance works on the control given to the most
 * recent constructor. Filter tests an exam against a keyword, and a double-click raises the static
 * WORKINGLIST_OKEvent.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Drawing;
using Cyrinor;
using Cyrinor.controls;
using Cyrinor.database;
using Cyrinor.Localization;
using System.ComponentModel;
using Color = Xamarin.Forms.Color;
using Size = System.Drawing.Size;
using Xamarin.Forms;
using Button = Xamarin.Forms.Button;

namespace Cyrinor.views
{
    public class PageWorkingListView : ContentView
    {
        private List<IExam>   myExams;
        public event PropertyChangedEventHandler PropertyChanged;
        
		private Exam myExam;
		
		private static bool _enableChange;
		
		public PageWorkingListView(cntWorkingList control) {
			myCntWorkingList = control;
			base.Content=myCntWorkingList;
		}

        public Size MySize {
        	get { return mySize; }
        	set {
        		mySize=value;
		        Refresh();
        	}
        }

        /// <summary>
        /// Returns null when the list or its selection is missing. Otherwise the selection is cast
        /// to Exam, so only Exam items can be returned here.
        /// </summary>
        public object SelectedItem {
        	get {
        		if( myCntWorkingList.myDataGrid==null) {
        			return null;
        		}
        		if( myCntWorkingList.myDataGrid.SelectedItem==null) {
        			return null;
        		}
        		return (Exam) myCntWorkingList.myDataGrid.SelectedItem;
        	}
        }

        /// <summary>
        /// Static: it is shared by all instances and replaced on each constructor call, and
        /// instance members reach the control only through this field.
        /// </summary>
        private static cntWorkingList myCntWorkingList=null;
        public List<IExam> WorkingList {
        	get { return myExams;	}
        	set {
        		myExams=value;
        		// Assigning through DataGridCollection raises its change notification before
        		// Refresh binds the list as ItemsSource.
        		DataGridCollection=myExams;
		        Refresh();
        	}
        }
        
        Size mySize=new Size(0,0);

		static System.Drawing.Color colorBackground = System.Drawing.Color.FromArgb(247, 94,37);

        public void SelectExam(Exam exam) {
			myExam = exam;
        }
        
        public void  Refresh() {
			
			double  rowheight = 1;
		    int width=5;
		    int rows= 15;
		    int fontsize= 14;

            // A zero height, as before any size is known, keeps the defaults, including a row
            // height of 1.
            if (mySize.Height != 0)
            {
                // Height and rows are ints, so the division truncates and rows come out near 40
                // pixels. Height 600 gives 15 rows of 40, 79 gives 1 row of 79, and 119 gives 2
                // rows of 59. Any result at or below 40 becomes 40, so a height of 30 still gives
                // 40-pixel rows.
                rows = Math.Max(1, mySize.Height / 40);
		        rowheight = mySize.Height/rows;
		        if( rowheight<=40 || rowheight>=100) {
	 	        	rowheight = 40;
			    }

		        fontsize = (int)(rowheight/3);
		        if( fontsize<=14 || fontsize>30) {
			       fontsize=14;
		        }
            }

		    width=(mySize.Width-50)/width;
		
		    ColumnDefinition colDef;
		    RowDefinition rowDef = null;

		    // Children, rows and columns are cleared first so that repeated Refresh calls do not
		    // stack duplicate header labels.
		    myCntWorkingList.myHeaderGrid.Children.Clear();
		    myCntWorkingList.myHeaderGrid.RowDefinitions.Clear();
		    myCntWorkingList.myHeaderGrid.ColumnDefinitions.Clear();
		    myCntWorkingList.myHeaderGrid.ColumnSpacing=2;

		
		    int col=0;

		    rowDef = new RowDefinition();
		    myCntWorkingList.myHeaderGrid.RowDefinitions.Add(rowDef);

		    // The header columns use star widths 10, 30, 20, 20 and 15. Of those 95 shares the
		    // name column gets 30, about a third of the width.
		    colDef = new ColumnDefinition() { Width=new GridLength( 10, GridUnitType.Star) };
		    myCntWorkingList.myHeaderGrid.ColumnDefinitions.Add(colDef);
		
		    Label lab;
		    lab=new Label();
		    lab.Text= ResourceLocalizer.LocalizeString("pagearchiveview.patient_id");// "Id Patient";
			    lab.HorizontalOptions = LayoutOptions.FillAndExpand;
		    lab.VerticalOptions = LayoutOptions.FillAndExpand;
            lab.TextColor = Color.White;
            lab.BackgroundColor = Color.FromRgba(colorBackground.R, colorBackground.G, colorBackground.B, colorBackground.A);

			lab.HorizontalTextAlignment=TextAlignment.Center;
            lab.VerticalTextAlignment = TextAlignment.Center;
			// col++ assigns the labels columns 0 to 4 in the order their ColumnDefinitions are
			// added. Adding or reordering a column means changing both together.
			Grid.SetColumn(lab, col++ );
			  
		    myCntWorkingList.myHeaderGrid.Children.Add(lab);
		
		    colDef = new ColumnDefinition() { Width=new GridLength( 30, GridUnitType.Star) };
		    myCntWorkingList.myHeaderGrid.ColumnDefinitions.Add(colDef);
		
		    lab=new Label();
		    lab.Text="  " + ResourceLocalizer.LocalizeString("pagearchiveview.fullname"); // "  Patient Full Name";
			    lab.HorizontalOptions = LayoutOptions.FillAndExpand;
		
		    lab.VerticalOptions = LayoutOptions.FillAndExpand;

            lab.TextColor = Color.White;
            lab.BackgroundColor = Color.FromRgba(colorBackground.R, colorBackground.G, colorBackground.B, colorBackground.A);

			lab.HorizontalTextAlignment=TextAlignment.Center;
            lab.VerticalTextAlignment = TextAlignment.Center;
			Grid.SetColumn(lab, col++ );
		    myCntWorkingList.myHeaderGrid.Children.Add(lab);
		
		
		    colDef = new ColumnDefinition() { Width=new GridLength( 20, GridUnitType.Star) };
		    myCntWorkingList.myHeaderGrid.ColumnDefinitions.Add(colDef);
		
		    lab=new Label();
		    lab.Text= ResourceLocalizer.LocalizeString("pagearchiveview.birthdate_complete"); // "Date of Birth";
			    lab.HorizontalOptions = LayoutOptions.FillAndExpand;
		
		    lab.VerticalOptions = LayoutOptions.FillAndExpand;

            lab.TextColor = Color.White;
            lab.BackgroundColor = Color.FromRgba(colorBackground.R, colorBackground.G, colorBackground.B, colorBackground.A);

			lab.HorizontalTextAlignment=TextAlignment.Center;
            lab.VerticalTextAlignment = TextAlignment.Center;
			Grid.SetColumn(lab, col++ );
		    myCntWorkingList.myHeaderGrid.Children.Add(lab);

		    colDef = new ColumnDefinition() { Width=new GridLength( 20, GridUnitType.Star) };
		    myCntWorkingList.myHeaderGrid.ColumnDefinitions.Add(colDef);
		
		    lab=new Label();
		    lab.Text= ResourceLocalizer.LocalizeString("pagearchiveview.gender"); // "Gender";
			    lab.HorizontalOptions = LayoutOptions.FillAndExpand;
		
		    lab.VerticalOptions = LayoutOptions.FillAndExpand;

            lab.TextColor = Color.White;
            lab.BackgroundColor = Color.FromRgba(colorBackground.R, colorBackground.G, colorBackground.B, colorBackground.A);

			lab.HorizontalTextAlignment=TextAlignment.Center;
            lab.VerticalTextAlignment = TextAlignment.Center;
			Grid.SetColumn(lab, col++ );
		    myCntWorkingList.myHeaderGrid.Children.Add(lab);
		
		    colDef = new ColumnDefinition() { Width=new GridLength( 15, GridUnitType.Star) };
		    myCntWorkingList.myHeaderGrid.ColumnDefinitions.Add(colDef);
		
		    lab=new Label();
		    lab.Text= ResourceLocalizer.LocalizeString("pagearchiveview.workinglist_date");
			    lab.HorizontalOptions = LayoutOptions.FillAndExpand;
		
		    lab.VerticalOptions = LayoutOptions.FillAndExpand;

            lab.TextColor = Color.White;
            lab.BackgroundColor = Color.FromRgba(colorBackground.R, colorBackground.G, colorBackground.B, colorBackground.A);

			lab.HorizontalTextAlignment=TextAlignment.Center;
            lab.VerticalTextAlignment = TextAlignment.Center;
			Grid.SetColumn(lab, col++ ); 		
		    myCntWorkingList.myHeaderGrid.Children.Add(lab);

			// RowHeight is truncated to an int. SelectedItem restores the exam given to
			// SelectExam, or null when none was given.
			myCntWorkingList.myDataGrid.RowHeight = (int)rowheight;
		    myCntWorkingList.myDataGrid.ItemsSource = DataGridCollection;
            myCntWorkingList.myDataGrid.SelectedItem = myExam;
            myCntWorkingList.myDataGrid.Focus();
        }
		#region Search
		
		public static event EventHandler WORKINGLIST_OKEvent;
		private void NotifyPropertyChanged(string property) {
		  if (PropertyChanged != null) {
			PropertyChanged(this, new PropertyChangedEventArgs(property));
		  }
		}
		
		//Property used for searching
		private string _filterString = string.Empty;
		public string FilterString    {
		  get {
			return _filterString;
		  }
		  set {
			_filterString = value;
			NotifyPropertyChanged("FilterString");
			FilterCollection();
		  }
		}
		
		private void FilterCollection() {
		}

        public void myDataGrid_MouseDoubleClick(object sender, Object e)
        {

        	// The event is static and raised with this view as sender, so handlers registered
        	// through any instance receive it.
        	WORKINGLIST_OKEvent(this, new EventArgs());

        }

        private List<IExam> _dataGridCollection;
		public List<IExam> DataGridCollection {
		  get {
			return _dataGridCollection;
		  }
		  set {
			_dataGridCollection = value;
			NotifyPropertyChanged("DataGridCollection");
		  }
		}
		
		//Filter checked, If a record contains the passed keyword it will return TRUE.
		public bool Filter(object obj) {
		  // Non-Exam objects never match, and an empty filter matches every Exam. Otherwise the
		  // keyword must occur in FullName or PatientId, ignoring case under the current culture;
		  // for example, filter "12" matches PatientId "A1234".
		  Exam TL = obj as Exam;
		  if (TL != null) {
			if (!string.IsNullOrEmpty(_filterString)) {
			  if (TL.FullName.IndexOf(_filterString,0,System.StringComparison.CurrentCultureIgnoreCase) !=-1)
			  {
				  return true;
			  }
			  if (TL.PatientId.IndexOf(_filterString,0,System.StringComparison.CurrentCultureIgnoreCase) != -1)			  
				  return true;
			  return false;
			}
			return true;
		  }
		  return false;
		}
		
		private object MoveToNextUIElement() {
			return null;
		}
		#endregion
		
		public ListView  myDataGrid { get { return myCntWorkingList.myDataGrid; } }
		
		protected override void OnSizeAllocated(double width, double height)
		{ 
			base.OnSizeAllocated(width, height);
			// Sizes of -1 are skipped and the doubles are truncated to whole pixels. Refresh runs
			// only when the truncated size is non-empty and differs from the stored size, which
			// avoids rebuilding the header on repeated layout passes.
			if( width!=-1 & height!=-1) {
				Size newSize = new Size((int)width,(int)height);
				if( newSize == Size.Empty){
					return;
				}
				if( mySize == newSize) {
					return;
				}
				mySize=newSize;
			    Refresh();
			}
		}
	}
}
