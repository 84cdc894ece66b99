/*
 * Shows a shared exam-result dialog control and copies an exam's conclusion, physician and overall
 * result between that control and an Exam object. The constructor stores the control, makes it the
 * view's Content, then runs Initilization. Initilization localizes and styles the labels, places
 * the shared overall picker in the dialog grid, sets up the text fields and ends with Load.
 * Setting Exam fills the controls from the exam through Load, and reading Exam first writes the
 * control values back through Save. The control, the exam and the picker are static, so every
 * instance of this view shares them.
 */
using Cyrinor.controls;
using Cyrinor.database;
using Cyrinor.uicontrols;
using System;
using static Cyrinor.Localization.ResourceLocalizer;
using Xamarin.Forms;
using Label = Xamarin.Forms.Label;
using static Cyrinor.SettingsCore;

namespace Cyrinor.views
{
    public class PageDialogView : ContentView
    {
        /// <summary>
        /// Static and shared by every view instance; each constructor overwrites it with the
        /// control it is given, so the last constructed view decides which control all instances
        /// read and write.
        /// </summary>
        private static cntDialog myCntDialog = null;
        /// <summary>
        /// Static, so assigning Exam through one view changes what every instance later loads and
        /// saves.
        /// </summary>
        private static Exam exam;
        public Exam Exam
        {
            // Reading the property first copies the current control values into the stored exam,
            // so callers get the edited values; when no exam is set, Save does nothing and null is
            // returned.
            get { Save(); return exam; }
            set
            {
                exam = value;
                // Load runs after the assignment so the dialog shows the new exam at once;
                // assigning null leaves the controls with their old contents.
                Load();
            }
        }
        /// <summary>
        /// Static and created once; Initilization runs in every constructor, but appends the enum
        /// values only while it has no parent and adds it only to a grid that does not hold it yet.
        /// </summary>
        public static viwPicker rdoOverall = new viwPicker();


        public System.Drawing.Size mySize = new System.Drawing.Size(0, 0);

        public PageDialogView(cntDialog control)
        {
            // Store a reference to the static Content once when the App starts-up.
            myCntDialog = control;
            // Because these Content are static, they will only be created the first
            // time the App is created. Later, other Pages will be created and passed 
            // this Content already initlized.
            Content = myCntDialog;
            // Must run after myCntDialog is assigned, because every step of Initilization
            // dereferences the shared control.
            Initilization();
        }

        private void Load()
        {
            // With no exam the controls keep whatever they currently hold.
            if (exam == null) { return; }

            myCntDialog.txtConclusion.Text = exam.Conclusion;
            myCntDialog.txtPhysician.Text = exam.Physician;
            // The key is built from the lowercased enum member name, so a member named Normal
            // becomes "enumeration.exam_overall.normal"; the picker is then selected by this
            // localized display text, not by the enum value.
            string overall = LocalizeString("enumeration.exam_overall." + exam.Overall.ToString().ToLowerInvariant());
            rdoOverall.SelectedValue = overall;
        }

        private void Save()
        {
            if (exam == null) { return; }

            exam.Conclusion = myCntDialog.txtConclusion.Text;
            exam.Physician = myCntDialog.txtPhysician.Text;
            // Save reads SelectedTag instead of the displayed text and parses it as an
            // EXAM_OVERALL member name; Enum.Parse throws if the tag is not a member name, and a
            // null tag throws at ToString.
            exam.Overall = (Enumeration.EXAM_OVERALL)Enum.Parse(typeof(Enumeration.EXAM_OVERALL), rdoOverall.SelectedTag.ToString());
        }


        #region Panels

        public void Initilization()
        {
            // Label captions come from localization keys, so they follow the current language each
            // time a view is constructed.
            myCntDialog.lblInterpretation.Text = LocalizeString("pagedialogview.interpretation");
            myCntDialog.lblOverall.Text = LocalizeString("pagedialogview.overall");
            myCntDialog.lblPhysician.Text = LocalizeString("pagedialogview.physician");

            // The three labels get identical margin, background, layout and medium font, each set
            // separately.
            myCntDialog.lblInterpretation.Margin = new Thickness(4, 0, 0, 0);
            myCntDialog.lblInterpretation.BackgroundColor = Color.FromRgb(250, 235, 215);
            myCntDialog.lblInterpretation.VerticalOptions = LayoutOptions.CenterAndExpand;
            myCntDialog.lblInterpretation.HorizontalOptions = LayoutOptions.FillAndExpand;
            myCntDialog.lblInterpretation.VerticalTextAlignment = TextAlignment.Start;
            myCntDialog.lblInterpretation.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

            myCntDialog.lblOverall.Margin = new Thickness(4, 0, 0, 0);
            myCntDialog.lblOverall.BackgroundColor = Color.FromRgb(250, 235, 215);
            myCntDialog.lblOverall.VerticalOptions = LayoutOptions.CenterAndExpand;
            myCntDialog.lblOverall.HorizontalOptions = LayoutOptions.FillAndExpand;
            myCntDialog.lblOverall.VerticalTextAlignment = TextAlignment.Start;
            myCntDialog.lblOverall.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

            myCntDialog.lblPhysician.Margin = new Thickness(4, 0, 0, 0);
            myCntDialog.lblPhysician.BackgroundColor = Color.FromRgb(250, 235, 215);
            myCntDialog.lblPhysician.VerticalOptions = LayoutOptions.CenterAndExpand;
            myCntDialog.lblPhysician.HorizontalOptions = LayoutOptions.FillAndExpand;
            myCntDialog.lblPhysician.VerticalTextAlignment = TextAlignment.Start;
            myCntDialog.lblPhysician.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));

            // A picker without a parent has not been placed yet. Because rdoOverall is static and
            // Initilization runs in every constructor, this check keeps the enum values from being
            // appended again on later constructions.
            if (rdoOverall.Parent == null)
                AddValues(rdoOverall, typeof(Enumeration.EXAM_OVERALL));
            // The picker is added only when it is not already a child of this control's grid. It
            // goes in row 1, column 1 with no text.
            if (rdoOverall.Parent != myCntDialog.myGrid)
                AddField(myCntDialog.myGrid, rdoOverall, 1, 1, false, string.Empty, false);
            rdoOverall.VerticalOptions = LayoutOptions.CenterAndExpand;

            InitializeFields();
            Load();
        }

        private void InitializeFields()
        {
            #region Fields

            // The conclusion editor is limited to 8192 characters and the physician entry to 60,
            // through behaviors attached to the shared controls.
            myCntDialog.txtConclusion.Behaviors.Add(new behavior.MaxLengthValidatorEditor { MaxLength = 8192 });
            myCntDialog.txtPhysician.Behaviors.Add(new behavior.MaxLengthValidator { MaxLength = 60 });
            // The placeholder text is set, but a transparent color keeps it from showing.
            myCntDialog.txtPhysician.Placeholder = "txtPhysician";
            myCntDialog.txtPhysician.PlaceholderColor = Color.Transparent;

            #endregion
        }

        /// <summary>
        /// Common add field on grid
        /// </summary>
        /// <param name="container">grid</param>
        /// <param name="objectCnt">object (text, textarea, select)</param>
        /// <param name="row">row</param>
        /// <param name="column">column</param>
        /// <param name="doubleRow">doubleRow</param>
        public void AddField(object container, object objectCnt, int row, int column, bool doubleRow, string text, bool multiLine)
        {
            // Dispatch compares exact runtime types, so a subclass of Editor, Entry or the custom
            // views matches no branch and nothing happens. A container that is not exactly a Grid
            // still gets the control styled but never adds it.
            if (objectCnt.GetType() == typeof(Editor))
            {
                (objectCnt as Editor).Text = text;
                (objectCnt as Editor).Margin = new Thickness(0, 0, 0, 0);
                (objectCnt as Editor).VerticalOptions = LayoutOptions.FillAndExpand;
                (objectCnt as Editor).HorizontalOptions = LayoutOptions.FillAndExpand;
                (objectCnt as Editor).FontSize = Device.GetNamedSize(FontNamedSize, typeof(Editor));

                if (container.GetType() == typeof(Grid))
                {
                    Grid.SetRow(objectCnt as Editor, row);
                    // Only the Editor and Entry branches honor doubleRow, spanning two rows
                    // starting at row.
                    if (doubleRow) { Grid.SetRowSpan(objectCnt as Editor, 2); }
                    Grid.SetColumn(objectCnt as Editor, column);
                    (container as Grid).Children.Add(objectCnt as Editor);
                }
                // multiLine overrides the named font size with a fixed 20 after placement.
                if (multiLine) { (objectCnt as Editor).FontSize = 20; }
                return;
            }

            if (objectCnt.GetType() == typeof(Entry))
            {
                (objectCnt as Entry).Text = text;
                (objectCnt as Entry).Margin = new Thickness(0, 0, 0, 0);
                (objectCnt as Entry).VerticalOptions = LayoutOptions.CenterAndExpand;
                (objectCnt as Entry).HorizontalOptions = LayoutOptions.FillAndExpand;
                (objectCnt as Entry).FontSize = Device.GetNamedSize(FontNamedSize, typeof(Entry));

                if (container.GetType() == typeof(Grid))
                {
                    Grid.SetRow(objectCnt as Entry, row);
                    if (doubleRow) { Grid.SetRowSpan(objectCnt as Entry, 2); }
                    Grid.SetColumn(objectCnt as Entry, column);
                    (container as Grid).Children.Add(objectCnt as Entry);
                }
                if (multiLine) { (objectCnt as Entry).FontSize = 20; }
                return;
            }

            // The radio, picker and slider branches only set the grid position and add the
            // control; text, doubleRow and multiLine are ignored.
            if (objectCnt.GetType() == typeof(viwRadio))
            {
                if (container.GetType() == typeof(Grid))
                {
                    Grid.SetRow(objectCnt as viwRadio, row);
                    Grid.SetColumn(objectCnt as viwRadio, column);
                    (container as Grid).Children.Add(objectCnt as viwRadio);
                }
                return;
            }

            if (objectCnt.GetType() == typeof(viwPicker))
            {
                if (container.GetType() == typeof(Grid))
                {
                    Grid.SetRow(objectCnt as viwPicker, row);
                    Grid.SetColumn(objectCnt as viwPicker, column);
                    (container as Grid).Children.Add(objectCnt as viwPicker);
                }
                return;
            }


            if (objectCnt.GetType() == typeof(viwSlider))
            {
                if (container.GetType() == typeof(Grid))
                {
                    Grid.SetRow(objectCnt as viwSlider, row);
                    Grid.SetColumn(objectCnt as viwSlider, column);
                    (container as Grid).Children.Add(objectCnt as viwSlider);
                }
                return;
            }


        }

        /// <summary>
        /// Add values on radioButton
        /// </summary>
        /// <param name="objectCnt">object (radio)</param>
        /// <param name="myEnum">Type of enum</param>
        public void AddValues(object objectCnt, Type myEnum)
        {
            // Both supported control types get the enum type through their own Add method; any
            // other type is silently ignored.
            if (objectCnt.GetType() == typeof(viwRadio))
            {
                (objectCnt as viwRadio).Add(myEnum);
                return;
            }

            if (objectCnt.GetType() == typeof(viwPicker))
            {
                (objectCnt as viwPicker).Add(myEnum);
                return;
            }
        }

        #endregion
    }
}
