/*
 * Fills a list box owned by a viwRadio page with selectable items and reads the user's choice back
 * from it. Every Add overload first clears the list. It then builds one ListBoxItem per entry: the
 * Tag holds the value to report (an enum member, a plug-in name, a dictionary key or the string
 * itself), and the Content holds the text shown, localized for enums. Most overloads end with
 * AddFinalize, which preselects the first item by its Content; the Array overload does not, so
 * nothing is selected after it. Selection is read back through SelectedTag for the stored value
 * and SelectedValue for the shown text, both trimmed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinor.ECG.SCPDefs;
using Cyrinor.ClickECGLibrary;
using Cyrinor.plugin;
using Cyrinor.Localization;

namespace Cyrinor.uicontrols
{
    /// <summary>
    /// Holds no list state of its own: every member reads or writes control.myListBox, so the page
    /// must have run InitializeComponent before a Radio is built around it.
    /// </summary>
    class Radio
    {
        /// <summary>
        /// The page whose myListBox every member operates on; set once by the constructor and never
        /// replaced.
        /// </summary>
        viwRadio control;
        public Radio(viwRadio page)
        {
            control = page;
        }
        public int TabIndex
        {
            get
            {
                return control.myListBox.TabIndex;
            }
            set
            {
                control.myListBox.TabIndex = value;
            }
        }
        public double MinWidth
        {
            get { return control.myListBox.MinWidth; }
            set { control.myListBox.MinWidth = value; }
        }
        /// <summary>
        /// Reflects only the last Add call, because each overload clears the items before filling
        /// them, so earlier contents never accumulate.
        /// </summary>
        public int Count
        {
            get { return control.myListBox.Items.Count; }
        }
        /// <summary>
        /// Returns the selected item's Tag as trimmed text, or an empty string when nothing is
        /// selected. For enum tags this is the member name rather than its localized text; for
        /// dictionary items it is the key; for plug-ins it is the plug-in's Name.
        /// </summary>
        public string SelectedTag
        {
            get
            {
                if (null == control.myListBox.SelectedItem)
                {
                    return string.Empty;
                }
                else
                {
                    // Each Add overload here sets Tag on every item it creates before adding it to
                    // the list.
                    return ((ListBoxItem)control.myListBox.SelectedItem).Tag.ToString().Trim();
                }
            }
        }
        /// <summary>
        /// Passed through unchanged from the list box, with no fallback applied when nothing is
        /// selected.
        /// </summary>
        public int SelectedIndex
        {
            get { return control.myListBox.SelectedIndex; }
        }
        /// <summary>
        /// Gets or sets the selection by its shown text, as opposed to SelectedTag, which reports
        /// the stored value.
        /// </summary>
        public string SelectedValue
        {
            get
            {
                // The cast yields null when nothing is selected, which the next line turns into an
                // empty string.
                ListBoxItem item = ((ListBoxItem)control.myListBox.SelectedItem);
                if (null == item) { return string.Empty; }
                else { return item.Content.ToString().Trim(); }
            }
            set
            {
                // Matching is against each item's Content because viwRadio sets SelectedValuePath
                // to "Content". The value is trimmed first so padded text still matches, and a
                // null value throws on Trim.
                control.myListBox.SelectedValue = value.Trim();
            }
        }
        /// <summary>
        /// Rebuilds the list from an array whose runtime type is exactly Enumeration.LEADS_VIEW[]
        /// or ITouchPlug[]; any other array leaves the list empty. Unlike the other overloads it
        /// does not call AddFinalize, so no item is preselected.
        /// </summary>
        public void Add(Array array)
        {
            control.myListBox.Items.Clear();
            // The test compares type names, and the Name of an array type is the element name plus
            // brackets, e.g. "LEADS_VIEW[]", so only arrays created with that element type match.
            if (array.GetType().Name == typeof(Enumeration.LEADS_VIEW).Name + "[]")
            {
                foreach (Enumeration.LEADS_VIEW item in array)
                {
                    // Builds a resource key from the lowercased member name, e.g.
                    // LEADS_VIEW.ONEROW gives "enumeration.leads_view.onerow", while the raw enum
                    // value stays in Tag.
                    string content = ResourceLocalizer.LocalizeString("enumeration.leads_view." + item.ToString().ToLowerInvariant());
                    ListBoxItem myItem = new ListBoxItem();
                    myItem.Tag = item;
                    myItem.Content = content;
                    control.myListBox.Items.Add(myItem);
                }
            }
            // An array declared with a class that implements ITouchPlug has that class's name and
            // fails this test; the array must be typed as ITouchPlug[] itself.
            if (array.GetType().Name == typeof(ITouchPlug).Name + "[]")
            {
                foreach (ITouchPlug item in array)
                {
                    ListBoxItem myItem = new ListBoxItem();
                    // Plug-ins are tagged by Name and shown by Description, so SelectedTag later
                    // returns the plug-in's Name.
                    myItem.Tag = item.Name;
                    myItem.Content = item.Description;
                    control.myListBox.Items.Add(myItem);
                }
            }
        }
        /// <summary>
        /// Rebuilds the list from every value of one of the enum types matched below, each shown
        /// through the resource key enumeration.&lt;type&gt;.&lt;member&gt;, lowercased. The type
        /// must be one of these; otherwise the list stays empty when AddFinalize reads its first
        /// item.
        /// </summary>
        public void Add(Type type)
        {
            control.myListBox.Items.Clear();
            // Types are compared by simple Name only, so the namespace plays no part in which
            // block runs.
            if (type.Name == typeof(Enumeration.PRINT_MAN_OUTPUT).Name)
            {
                // Enum.GetValues lists one entry per declared name, so members sharing a numeric
                // value would repeat; Distinct keeps the first of each value, giving one item per
                // value.
                foreach (Enumeration.PRINT_MAN_OUTPUT item in Enum.GetValues(typeof(Enumeration.PRINT_MAN_OUTPUT)).Cast<Enumeration.PRINT_MAN_OUTPUT>().Distinct())
                {
                    string content = ResourceLocalizer.LocalizeString("enumeration.print_man_output." + item.ToString().ToLowerInvariant());
                    ListBoxItem myItem = new ListBoxItem();
                    myItem.Tag = item;
                    myItem.Content = content;
                    control.myListBox.Items.Add(myItem);
                }
            }
            if (type.Name == typeof(SAMPLE_RESOLUTION).Name)
            {
                // SAMPLE_RESOLUTION has two members, so this yields two items: HZ500 with key
                // "enumeration.sample_resolution.hz500" and HZ1000 with
                // "enumeration.sample_resolution.hz1000".
                foreach (SAMPLE_RESOLUTION item in Enum.GetValues(typeof(SAMPLE_RESOLUTION)).Cast<SAMPLE_RESOLUTION>().Distinct())
                {
                    string content = ResourceLocalizer.LocalizeString("enumeration.sample_resolution." + item.ToString().ToLowerInvariant());
                    ListBoxItem myItem = new ListBoxItem();
                    myItem.Tag = item;
                    myItem.Content = content;
                    control.myListBox.Items.Add(myItem);
                }
            }
            if (type.Name == typeof(Enumeration.PATIENT_WEIGHT).Name)
            {
                foreach (Enumeration.PATIENT_WEIGHT item in Enum.GetValues(typeof(Enumeration.PATIENT_WEIGHT)).Cast<Enumeration.PATIENT_WEIGHT>().Distinct())
                {
                    string content = ResourceLocalizer.LocalizeString("enumeration.patient_weight." + item.ToString().ToLowerInvariant());
                    ListBoxItem myItem = new ListBoxItem();
                    myItem.Tag = item;
                    myItem.Content = content;
                    myItem.Content = content;
                    control.myListBox.Items.Add(myItem);
                }
            }
            if (type.Name == typeof(Enumeration.PATIENT_HEIGHT).Name)
            {
                foreach (Enumeration.PATIENT_HEIGHT item in Enum.GetValues(typeof(Enumeration.PATIENT_HEIGHT)).Cast<Enumeration.PATIENT_HEIGHT>().Distinct())
                {
                    string content = ResourceLocalizer.LocalizeString("enumeration.patient_height." + item.ToString().ToLowerInvariant());
                    ListBoxItem myItem = new ListBoxItem();
                    myItem.Tag = item;
                    myItem.Content = content;
                    control.myListBox.Items.Add(myItem);
                }
            }
            if (type.Name == typeof(Enumeration.PATIENT_RACE).Name)
            {
                foreach (Enumeration.PATIENT_RACE item in Enum.GetValues(typeof(Enumeration.PATIENT_RACE)).Cast<Enumeration.PATIENT_RACE>().Distinct())
                {
                    string content = ResourceLocalizer.LocalizeString("enumeration.patient_race." + item.ToString().ToLowerInvariant());
                    ListBoxItem myItem = new ListBoxItem();
                    myItem.Tag = item;
                    myItem.Content = content;
                    control.myListBox.Items.Add(myItem);
                }
            }
            if (type.Name == typeof(Enumeration.PATIENT_GENDER).Name)
            {
                foreach (Enumeration.PATIENT_GENDER item in Enum.GetValues(typeof(Enumeration.PATIENT_GENDER)).Cast<Enumeration.PATIENT_GENDER>().Distinct())
                {
                    string content = ResourceLocalizer.LocalizeString("enumeration.patient_gender." + item.ToString().ToLowerInvariant());
                    ListBoxItem myItem = new ListBoxItem();
                    myItem.Tag = item;
                    myItem.Content = content;
                    control.myListBox.Items.Add(myItem);
                }
            }
            if (type.Name == typeof(Enumeration.GRID).Name)
            {
                foreach (Enumeration.GRID item in Enum.GetValues(typeof(Enumeration.GRID)).Cast<Enumeration.GRID>().Distinct())
                {
                    string content = ResourceLocalizer.LocalizeString("enumeration.grid." + item.ToString().ToLowerInvariant());
                    ListBoxItem myItem = new ListBoxItem();
                    myItem.Tag = item;
                    myItem.Content = content;
                    control.myListBox.Items.Add(myItem);
                }
            }
            if (type.Name == typeof(Enumeration.LEADS_ORDER).Name)
            {
                foreach (Enumeration.LEADS_ORDER item in Enum.GetValues(typeof(Enumeration.LEADS_ORDER)).Cast<Enumeration.LEADS_ORDER>().Distinct())
                {
                    string content = ResourceLocalizer.LocalizeString("enumeration.leads_order." + item.ToString().ToLowerInvariant());
                    ListBoxItem myItem = new ListBoxItem();
                    myItem.Tag = item;
                    myItem.Content = content;
                    control.myListBox.Items.Add(myItem);
                }
            }
            if (type.Name == typeof(Enumeration.LEADS_VIEW).Name)
            {
                foreach (Enumeration.LEADS_VIEW item in Enum.GetValues(typeof(Enumeration.LEADS_VIEW)).Cast<Enumeration.LEADS_VIEW>().Distinct())
                {
                    // The members ONEROW, THREEROWS, FOURROWS, MULTIPLE and TWELVEROWS are left
                    // out here, and every other LEADS_VIEW member becomes an item. Add(Array)
                    // applies no such filter to a LEADS_VIEW array.
                    if (item != Enumeration.LEADS_VIEW.ONEROW
                        & item != Enumeration.LEADS_VIEW.THREEROWS
                        & item != Enumeration.LEADS_VIEW.FOURROWS
                        & item != Enumeration.LEADS_VIEW.MULTIPLE
                        & item != Enumeration.LEADS_VIEW.TWELVEROWS)
                    {
                        string content = ResourceLocalizer.LocalizeString("enumeration.leads_view." + item.ToString().ToLowerInvariant());
                        ListBoxItem myItem = new ListBoxItem();
                        myItem.Tag = item;
                        myItem.Content = content;
                        control.myListBox.Items.Add(myItem);
                    }
                }
            }
            if (type.Name == typeof(Enumeration.CONNECTIVITY).Name)
            {
                foreach (Enumeration.CONNECTIVITY item in Enum.GetValues(typeof(Enumeration.CONNECTIVITY)).Cast<Enumeration.CONNECTIVITY>().Distinct())
                {
                    string content = ResourceLocalizer.LocalizeString("enumeration.connectivity." + item.ToString().ToLowerInvariant());
                    ListBoxItem myItem = new ListBoxItem();
                    myItem.Tag = item;
                    myItem.Content = content;
                    control.myListBox.Items.Add(myItem);
                }
            }
            if (type.Name == typeof(Enumeration.INTERPRETATION_TYPE).Name)
            {
                foreach (Enumeration.INTERPRETATION_TYPE item in Enum.GetValues(typeof(Enumeration.INTERPRETATION_TYPE)).Cast<Enumeration.INTERPRETATION_TYPE>().Distinct())
                {
                    string content = ResourceLocalizer.LocalizeString("enumeration.interpretation_type." + item.ToString().ToLowerInvariant());
                    ListBoxItem myItem = new ListBoxItem();
                    myItem.Tag = item;
                    myItem.Content = content;
                    control.myListBox.Items.Add(myItem);
                }
            }
            if (type.Name == typeof(Enumeration.INTERPRETATION).Name)
            {
                foreach (Enumeration.INTERPRETATION item in Enum.GetValues(typeof(Enumeration.INTERPRETATION)).Cast<Enumeration.INTERPRETATION>().Distinct())
                {
                    string content = ResourceLocalizer.LocalizeString("enumeration.interpretation." + item.ToString().ToLowerInvariant());
                    ListBoxItem myItem = new ListBoxItem();
                    myItem.Tag = item;
                    myItem.Content = content;
                    control.myListBox.Items.Add(myItem);
                }
            }
            if (type.Name == typeof(Enumeration.GRID_COLOR).Name)
            {
                foreach (Enumeration.GRID_COLOR item in Enum.GetValues(typeof(Enumeration.GRID_COLOR)).Cast<Enumeration.GRID_COLOR>().Distinct())
                {
                    string content = ResourceLocalizer.LocalizeString("enumeration.grid_color." + item.ToString().ToLowerInvariant());
                    ListBoxItem myItem = new ListBoxItem();
                    myItem.Tag = item;
                    myItem.Content = content;
                    control.myListBox.Items.Add(myItem);
                }
            }
            if (type.Name == typeof(Enumeration.EXTRA_COPIES).Name)
            {
                foreach (Enumeration.EXTRA_COPIES item in Enum.GetValues(typeof(Enumeration.EXTRA_COPIES)).Cast<Enumeration.EXTRA_COPIES>().Distinct())
                {
                    string content = ResourceLocalizer.LocalizeString("enumeration.extra_copies." + item.ToString().ToLowerInvariant());
                    ListBoxItem myItem = new ListBoxItem();
                    myItem.Tag = item;
                    myItem.Content = content;
                    control.myListBox.Items.Add(myItem);
                }
            }
            if (type.Name == typeof(Enumeration.EXAM_OVERALL).Name)
            {
                foreach (Enumeration.EXAM_OVERALL item in Enum.GetValues(typeof(Enumeration.EXAM_OVERALL)).Cast<Enumeration.EXAM_OVERALL>().Distinct())
                {
                    string content = ResourceLocalizer.LocalizeString("enumeration.exam_overall." + item.ToString().ToLowerInvariant());
                    ListBoxItem myItem = new ListBoxItem();
                    myItem.Tag = item;
                    myItem.Content = content;
                    control.myListBox.Items.Add(myItem);
                }
            }
            if (type.Name == typeof(Enumeration.ACCESSION_NUMBER).Name)
            {
                foreach (Enumeration.ACCESSION_NUMBER item in Enum.GetValues(typeof(Enumeration.ACCESSION_NUMBER)).Cast<Enumeration.ACCESSION_NUMBER>().Distinct())
                {
                    string content = ResourceLocalizer.LocalizeString("enumeration.accession_number." + item.ToString().ToLowerInvariant());
                    ListBoxItem myItem = new ListBoxItem();
                    myItem.Tag = item;
                    myItem.Content = content;
                    control.myListBox.Items.Add(myItem);
                }
            }
            if (type.Name == typeof(Enumeration.HDPLUS_POWEROFF).Name)
            {
                foreach (Enumeration.HDPLUS_POWEROFF item in Enum.GetValues(typeof(Enumeration.HDPLUS_POWEROFF)).Cast<Enumeration.HDPLUS_POWEROFF>().Distinct())
                {
                    string content = ResourceLocalizer.LocalizeString("enumeration.hdplus_poweroff." + item.ToString().ToLowerInvariant());
                    ListBoxItem myItem = new ListBoxItem();
                    myItem.Tag = item;
                    myItem.Content = content;
                    control.myListBox.Items.Add(myItem);
                }
            }
            if (type.Name == typeof(LEAD).Name)
            {
                foreach (LEAD item in Enum.GetValues(typeof(LEAD)).Cast<LEAD>().Distinct())
                {
                    // LEAD.Abl is the only member skipped; all other leads are listed.
                    if (item != LEAD.Abl)
                    {
                        string content = ResourceLocalizer.LocalizeString("enumeration.lead." + item.ToString().ToLowerInvariant());
                        ListBoxItem myItem = new ListBoxItem();
                        myItem.Tag = item;
                        myItem.Content = content;
                        control.myListBox.Items.Add(myItem);
                    }
                }
            }
            // Runs after whichever block matched and preselects the first item.
            this.AddFinalize();
        }
        /// <summary>
        /// Selects the first item by its Content, which the list box matches through
        /// SelectedValuePath "Content". The list must hold at least one item, because reading
        /// Items[0] from an empty collection throws.
        /// </summary>
        public void AddFinalize()
        {
            control.myListBox.SelectedValue = ((ListBoxItem)control.myListBox.Items[0]).Content;
            ResizeItem();
        }
        /// <summary>
        /// METODO NORMALE SENZA LOCALIZZAZIONE
        /// </summary>
        /// <param name="dictionaryObjects"></param>
        public void Add(Dictionary<string, string> dictionaryObjects)
        {
            // Items follow the dictionary's enumeration order. Values are shown as given, with no
            // resource lookup, and each key becomes the Tag.
            control.myListBox.Items.Clear();
            foreach (var item in dictionaryObjects)
            {
                ListBoxItem myItem = new ListBoxItem();
                myItem.Content = item.Value;
                myItem.Tag = item.Key;
                control.myListBox.Items.Add(myItem);
            }
            this.AddFinalize();
        }
        public void Add(List<string> listObjects)
        {
            // Each string serves as both Tag and Content, so SelectedTag and SelectedValue return
            // the same trimmed text. Duplicate strings produce separate items with equal text.
            control.myListBox.Items.Clear();
            foreach (var item in listObjects)
            {
                ListBoxItem myItem = new ListBoxItem();
                myItem.Content = item.ToString();
                myItem.Tag = item.ToString();
                control.myListBox.Items.Add(myItem);
            }
            this.AddFinalize();
        }
        #region PRIVATE MEHODS
        private void ResizeItem()
        {
        }
        #endregion
    }
}
