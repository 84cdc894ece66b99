using System;
using System.IO;
using Xamarin.Forms;

namespace Cyrinor.plugin.controls
{
    /// <summary>
    /// Logica di interazione per FDAXMLControl.xaml
    /// </summary>
    public partial class FDAXMLControl : ContentView
    {
        public FDAXMLControl()
        {
            InitializeComponent();
        }

        private void BrwPathFolderOut_Click(object sender, EventArgs e)
        {
            // This host has no folder dialog: the folder is the one typed in the box.
            {
                // On an empty box, the text box and settings are left unchanged.
                if (!String.IsNullOrWhiteSpace(txtPathFolderOut.Text))
                {
                    // The settings get the normalized text, so PathFolderOut ends with a
                    // separator. If BindingContext is not an FDAXMLPlugin, the cast throws.
                    txtPathFolderOut.Text = CheckLastBackSlash(txtPathFolderOut.Text);
                    ((Cyrinor.plugin.views.FDAXMLPlugin)BindingContext).PathFolderOut = txtPathFolderOut.Text;
                }
            }
        }

        private static string CheckLastBackSlash(string sPath)
        {
            // Appends the platform's separator unless one is already last, so "/data/rec"
            // becomes "/data/rec/", while a root "/" stays unchanged.
            if (!sPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                sPath += Path.DirectorySeparatorChar;
            }
            return sPath;
        }
    }
}
