/*
 * Exposes the button bar's state and actions to the rest of the program, while a PageButtonView
 * holds all of it; the constructor creates that view and sets it as the data context. Each method
 * and property forwards to that view, so the control stores nothing of its own. Button layout
 * waits for the first size change: only then does the view learn the control's size and rebuild
 * its buttons.
 */
using static Cyrinor.Enumeration;
using System.Windows.Controls;
using Cyrinor.views;

namespace Cyrinor.controls
{
    /// <summary>
    /// Logica di interazione per cntButton.xaml
    /// </summary>
    public partial class cntButton : UserControl
    {
        /// <summary>
        /// Static and public, so other code can reach the view directly; each new instance
        /// overwrites it, and every instance then forwards to the latest view.
        /// </summary>
        public static PageButtonView myPageButtonView;
        public cntButton()
        {
            InitializeComponent();
            myPageButtonView = new PageButtonView(this);
            this.DataContext = myPageButtonView;
        }

        /// <summary>
        /// The three ChangeButton overloads differ only in what they pass on; the parameterless one
        /// is also what the first size change calls to lay out the buttons.
        /// </summary>
        public void ChangeButton()
        {
            myPageButtonView.ChangeButton();
        }
        public void ChangeButton(SCREEN screen)
        {
            myPageButtonView.ChangeButton(screen);
        }
        /// <summary>
        /// Forwards with false fixed as the view's middle argument, so callers of this overload
        /// cannot set it.
        /// </summary>
        public void ChangeButton(SCREEN screen, EVENTS events)
        {
            myPageButtonView.ChangeButton(screen, false, events);
        }

        /// <summary>
        /// Captions and group switches like this one are write-only here: the setter forwards and
        /// no getter exists, so their current value can be read only from the view.
        /// </summary>
        public PATIEN_STAT btnStat_caption { set { myPageButtonView.btnStat_caption = value; } }
        public DISPLAY_SELECTIONMODE btnCaliber_caption { set { myPageButtonView.btnCaliber_caption = value; } }
        public bool btnExam_enable { get { return myPageButtonView.btnExam_enable; } set { myPageButtonView.btnExam_enable = value; } }
        public bool btnId_enable { get { return myPageButtonView.btnId_enable;} set { myPageButtonView.btnId_enable = value; } }
        public bool btnAuto_enable { get { return myPageButtonView.btnAuto_enable;} set { myPageButtonView.btnAuto_enable = value;  } } 
        public bool btnForce_enable { get { return myPageButtonView.btnForce_enable; } set { myPageButtonView.btnForce_enable = value; } }
        public bool btnRev_enable { get { return myPageButtonView.btnRev_enable; } set { myPageButtonView.btnRev_enable = value; } }
        public bool btnSaveUpdate_caption { set { myPageButtonView.btnSaveUpdate_caption = value; } }
        public bool btnLink_enable { set { myPageButtonView.btnLink_enable = value; } }
        public bool btnSave_enable { get { return myPageButtonView.btnSave_enable; } set { myPageButtonView.btnSave_enable = value; } }
        public bool ButtonsAll_enable { set { myPageButtonView.ButtonsAll_enable = value; } }
        public bool ButtonsDisplay_enable { set { myPageButtonView.ButtonsDisplay_enable = value;} }
        public bool ButtonsOnlyPrintRealtime_enable { set { myPageButtonView.ButtonsOnlyPrintRealtime_enable = value; } }

        public bool ButtonsArchive_enable { set { myPageButtonView.ButtonsArchive_enable = value; } }
        public bool ButtonsControl_enable { set { myPageButtonView.ButtonsControl_enable = value; } }
        public void ChangeLayout(LEADS_VIEW view, bool onlyValidate = false) { myPageButtonView.ChangeLayout(view, onlyValidate); }
        public bool ButtonsAuto_enable { set { myPageButtonView.ButtonsAuto_enable  = value; } }
        public bool ButtonsRevision_enable { set { myPageButtonView.ButtonsRevision_enable  = value; } }
        public bool btnSaveRevision_enable { set { myPageButtonView.btnSaveRevision_enable = value; } }
        public LPFreq FilterMuscolar{ get { return myPageButtonView.FilterMuscolar; } set { myPageButtonView.FilterMuscolar = value; } }
        public bool btnMuscolar_enable  { set { myPageButtonView.btnMuscolar_enable  = value; } }
        public bool btnDeleteRepeat_enable { set { myPageButtonView.btnDeleteRepeat_enable = value; } }

        public bool btnExit_enable { get { return myPageButtonView.btnExit_enable; } set { myPageButtonView.btnExit_enable = value; } }
        public bool btnCheckLicense_enable { get { return myPageButtonView.btnCheckLicense_enable; } set { myPageButtonView.btnCheckLicense_enable = value; } }
        public bool btnPrintRealtime_enable { get { return myPageButtonView.btnPrintRealtime_enable; } set { myPageButtonView.btnPrintRealtime_enable = value; } }
        public bool btnArrhythmia_enable { get { return myPageButtonView.btnArrhythmia_enable; } set { myPageButtonView.btnArrhythmia_enable = value; } }
        public bool btnPrintRealtime_caption { set { myPageButtonView.btnPrintRealtime_caption = value; } }
        public bool btnArrhythmia_caption { set { myPageButtonView.btnArrhythmia_caption = value; } }

        private void UserControl_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // Runs only while the stored size is still 0×0, so the buttons are laid out once from
            // the first real size and later resizes are ignored. Sizes are truncated to int: a
            // first size of 800.6 × 120.9 is stored as 800 × 120.
            if (myPageButtonView.mySize == new System.Drawing.Size(0, 0))
            {
                var newSize = new System.Drawing.Size((int)e.NewSize.Width, (int)e.NewSize.Height);
                // Storing a non-zero size is what keeps this block from running again; a 0×0 new
                // size would leave it armed for the next change.
                myPageButtonView.mySize = newSize;
                myPageButtonView.ChangeButton();
            }
        }
    }
}
