/*
 * Top bar control that builds a PageTopView, binds it as its data context and forwards log
 * messages with their level to it. The view is kept in a static field.
 */
namespace Cyrinor.controls
{
    using Cyrinor.views;
    using System.Windows;
    using System.Windows.Controls;

    public partial class cntTop : UserControl
    {
        private static PageTopView myPageTop;

        public cntTop()
        {
            this.InitializeComponent();
            myPageTop = new PageTopView(this);
            DataContext = myPageTop;
        }

        /// <summary>
        /// Sets message
        /// </summary>
        public void SetMessage(Enumeration.LOG_LEVEL eLog, string sLog)
        {
            myPageTop.SetMessage(eLog, sLog);
        }
    }
}
