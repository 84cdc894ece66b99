/*
 * Wraps a Xamarin.Forms ContentView whose owning PagePatientRegistryView is found through Parent,
 * not created here; every method and the Exam property forward to that view. The size handler
 * hands the view the control's first size and asks it to redraw.
 */
using static Cyrinor.Enumeration;
using Cyrinor.views;
using System;
using Xamarin.Forms;

namespace Cyrinor.controls
{
    /// <summary>
    /// Logica di interazione per cntPatientRegistry.xaml
    /// </summary>
    public partial class cntPatientRegistry : ContentView
    {
        /// <summary>
        /// The view that shows this control (it takes the control as its Content).
        /// </summary>
        PagePatientRegistryView myPagePatientRegistryView { get { return (PagePatientRegistryView)Parent; } }
        public cntPatientRegistry()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each forwarder reads Parent, so the control must already be the Content of a
        /// PagePatientRegistryView; before that, Parent is null and the call throws.
        /// </summary>
        public void Refresh() {  myPagePatientRegistryView.Refresh(); }
        public (PATIENTREGISTRY_BUTTON, object) RequiredTabToComplete() { return myPagePatientRegistryView.RequiredTabToComplete(); }

        public bool IsRequiredFieldsCompleted() { return myPagePatientRegistryView.IsRequiredFieldsCompleted(); }

        public database.Exam Exam { get { return myPagePatientRegistryView.Exam; } set { myPagePatientRegistryView.Exam = value; } }

        public void InitializeFields() { myPagePatientRegistryView.InitializeFields(); }
        public void New() { myPagePatientRegistryView.New();}
        public void FocusField(object field) { myPagePatientRegistryView.FocusField(field); }
        public void Change(PATIENTREGISTRY_BUTTON tab) { myPagePatientRegistryView.Change(tab); }

        private void UserControl_SizeChanged(object sender, EventArgs e)
        {
            // Acts only while the view's stored size is 0×0; Width and Height are truncated, so
            // 320.7 × 480.2 becomes 320 × 480, and then Change() redraws with it.
            if (myPagePatientRegistryView.mySize == new System.Drawing.Size(0, 0))
            {
                var newSize = new System.Drawing.Size((int)Width, (int)Height);
                myPagePatientRegistryView.mySize = newSize;
                myPagePatientRegistryView.Change();
            }
        }
    }

}
