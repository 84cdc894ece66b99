/*
 * A page control whose public members forward to a Radio helper that fills and reads its
 * myListBox, so the list-building and selection logic live in Radio. The constructor must finish
 * InitializeComponent and set SelectedValuePath before it creates that helper.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Cyrinor.ClickECGLibrary;
using Cyrinor.ECG.SCPDefs;
using Cyrinor.plugin;
using Cyrinor.Localization;

namespace Cyrinor.uicontrols
{
    /// <summary>
    /// Interaction logic for viwRadio.xaml
    /// </summary>
    public partial class viwRadio : ContentView
    {
        Radio radio;
        #region PUBLIC METHODS
        public viwRadio()
        {
            InitializeComponent();
            // Makes SelectedValue and AddFinalize match items by their Content text rather than by
            // the item objects.
            this.myListBox.SelectedValuePath = "Content";
            radio = new Radio(this);
        }
        public int TabIndex
        {
            get { return radio.TabIndex; }
            set { radio.TabIndex = value; }
        }
        public double MinWidth
        {
            get { return radio.MinWidth; }
            set { radio.MinWidth = value; }
        }
        public int Count
        {
            get { return radio.Count; }
        }
        public string SelectedTag
        {
            get { return radio.SelectedTag; }
        }
        public int SelectedIndex
        {
            get { return radio.SelectedIndex; }
        }
        public string SelectedValue
        {
            get { return radio.SelectedValue; }
            // Trims here and again inside Radio. The second trim changes nothing, but a null value
            // throws at this first call.
            set { radio.SelectedValue = value.Trim(); }
        }
        public void Add(Array array)
        {
            radio.Add(array);
        }

        public void Add(Type type)
        {
            radio.Add(type);
        }
        /// <summary>
        /// Internal, so only code in this assembly can force the first-item preselection, e.g.
        /// after filling through Add(Array), which selects nothing.
        /// </summary>
        internal void AddFinalize()
        {
            radio.AddFinalize();
        }
        /// <summary>
        /// METODO NORMALE SENZA LOCALIZZAZIONE
        /// </summary>
        /// <param name="dictionaryObjects"></param>
        public void Add(Dictionary<string, string> dictionaryObjects)
        {
            radio.Add(dictionaryObjects);
        }
        public void Add(List<string> listObjects)
        {
            radio.Add(listObjects);
        }
        #endregion
        private void ResizeItem()
        {
        }
    }
}
