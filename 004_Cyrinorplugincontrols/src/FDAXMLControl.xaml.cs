using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace Cyrinor.plugin.controls
{
    /// <summary>
    /// Logica di interazione per FDAXMLControl.xaml
    /// </summary>
    public partial class FDAXMLControl : System.Windows.Controls.UserControl
    {
        public FDAXMLControl()
        {
            InitializeComponent();
        }

        private void BrwPathFolderOut_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new FolderBrowserDialog())
            {
                // On cancel, the text box and settings are left unchanged.
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The settings get the normalized text, so PathFolderOut ends with a
                    // backslash. If DataContext is not an FDAXMLPlugin, the cast throws.
                    txtPathFolderOut.Text = CheckLastBackSlash(dialog.SelectedPath);
                    ((Cyrinor.plugin.views.FDAXMLPlugin)DataContext).PathFolderOut = txtPathFolderOut.Text;
                }
            }
        }

        private static string CheckLastBackSlash(string sPath)
        {
            // Appends a backslash unless one is already last. A trailing slash is kept, so
            // "D:\rec/" becomes "D:\rec/\", while a drive root "D:\" stays unchanged.
            if (sPath.EndsWith("/") || !sPath.EndsWith(@"\"))
            {
                sPath += @"\";
            }
            return sPath;
        }
    }
}
