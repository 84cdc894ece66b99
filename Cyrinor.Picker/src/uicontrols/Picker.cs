/*
 * Wraps the combo box held by a viwPicker so callers can fill it and read it without touching the
 * control directly. Every item is a ComboBoxItem whose Content is the text shown and whose Tag
 * carries the value that SelectedTag reads back. The bulk Add overloads first clear the list, then
 * build items from an array, an enum type, a dictionary or a list, and then try to set a starting
 * SelectedValue. Enum names are localized through ResourceLocalizer. Add(string) is the exception:
 * it appends a single item. Count, TabIndex, MinWidth and SelectedItem forward straight to the
 * combo box.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Cyrinor.Localization;
using Cyrinor.ClickECGLibrary;
using Cyrinor.plugin;
using Cyrinor.ECG.SCPDefs;

namespace Cyrinor.uicontrols
{
    /// <summary>
    /// Has no state of its own beyond the wrapped view. Every member reads or writes
    /// control.myComboBox, so two Picker instances built on the same viwPicker share the same items
    /// and the same selection.
    /// </summary>
    internal class Picker
    {
		/// <summary>
		/// Set only by the constructor and never reassigned, so a Picker stays bound to one view
		/// for its whole lifetime.
		/// </summary>
		private viwPicker control;
        /// <summary>
        /// A null obj is accepted here, but the first member that reaches control.myComboBox then
        /// throws a NullReferenceException.
        /// </summary>
        public Picker(viwPicker obj)
        {
            control = obj;
        }
        /// <summary>
        /// A plain pass-through with no checks; the value lives on the combo box, not in this
        /// class.
        /// </summary>
        public int TabIndex
        {
            get
            {
                return control.myComboBox.TabIndex;
            }
            set
            {
                control.myComboBox.TabIndex = value;
            }
        }		
        /// <summary>
        /// A pass-through like TabIndex; the combo box itself applies or rejects the value.
        /// </summary>
        public double MinWidth
        {
            get
            {
                return control.myComboBox.MinWidth;
            }
            set
            {
                control.myComboBox.MinWidth = value;
            }
        }
        /// <summary>
        /// Appends without clearing, unlike the other Add overloads. The Tag is an empty string
        /// rather than null, so SelectedTag can call ToString on it and returns an empty string for
        /// items added here.
        /// </summary>
        public void Add(string value)
        {
            ComboBoxItem item = new ComboBoxItem();
            item.Content = value; 
            item.Tag = string.Empty;
            control.myComboBox.Items.Add(item);			
        }
        /// <summary>
        /// Matches on the displayed Content text, not on the Tag, using exact case-sensitive string
        /// equality. For localized enum items, the caller must therefore pass the translated text.
        /// An empty list or no match leaves the items unchanged.
        /// </summary>
        public void Del(string value)
        {
            for (int i = 0; i < control.myComboBox.Items.Count; i++)
            {
                if (((ComboBoxItem)control.myComboBox.Items[i]).Content.ToString()==value)
                    control.myComboBox.Items.RemoveAt(i);
            }
        }
        /// <summary>
        /// Returns the selected item's Tag as text. An enum Tag gives its member name (for example,
        /// LEADS_VIEW._Undefined gives "_Undefined"), and a string Tag gives itself. The cast
        /// assumes the selected item is a ComboBoxItem, which holds for every item added through
        /// this class.
        /// </summary>
        public string SelectedTag
        {
            get
            {
                // With nothing selected, the method returns early so the cast and the Tag lookup
                // are never attempted on null.
                if (control.myComboBox.SelectedItem == null)
                    return string.Empty;
                return ((ComboBoxItem)control.myComboBox.SelectedItem).Tag.ToString();
            }
        }
        /// <summary>
        /// Returns the selected entry itself, not its Content or Tag. For items added through this
        /// class this is the ComboBoxItem or null, and callers cast it as they need.
        /// </summary>
        public object SelectedItem
        {
            get
            {
                return control.myComboBox.SelectedItem;
            }
        }
        /// <summary>
        /// Counts every item currently in the combo box, including items hidden by no filter, since
        /// this class removes items instead of hiding them.
        /// </summary>
        public int Count
        {
            get
            {
                return control.myComboBox.Items.Count;
            }
        }
        public string SelectedValue
        {
            get
            {
                // An editable box reports its Text untrimmed, because the user may have typed
                // something that matches no item at all.
                if (control.myComboBox.IsEditable == true)
                    return control.myComboBox.Text;
                // A non-editable box whose SelectedValue did not resolve falls back to its Text,
                // trimmed of surrounding white space. Otherwise the SelectedValue is returned as
                // text through ToString.
                if (control.myComboBox.SelectedValue == null)
                    return control.myComboBox.Text.Trim();
                return control.myComboBox.SelectedValue.ToString();
            }
            set
            {
                // An editable box takes the string unconverted, leaving myComboBox to match it or
                // not.
                if (control.myComboBox.IsEditable == true)
                {
                    control.myComboBox.SelectedValue = value;
                    return;
                }

                // For a non-editable box, the runtime type of the first item's Content decides the
                // conversion, on the assumption that all items share it. String Content receives
                // the string as is. With no items, or Content of any type other than string or
                // int, neither branch runs and the selection stays as it was.
                if (control.myComboBox.Items.Count > 0 && ((ComboBoxItem)control.myComboBox.Items[0]).Content.GetType() == typeof(string))
                {
                    control.myComboBox.SelectedValue = value;
                }
                else if (control.myComboBox.Items.Count > 0 && ((ComboBoxItem)control.myComboBox.Items[0]).Content.GetType() == typeof(int))
                {
                    int i = 0;
                    // Int Content receives a parsed int, so the value can compare equal to boxed
                    // int values. int.TryParse allows surrounding white space: " 25 " becomes 25,
                    // while "25.0" or "x25" fail and are passed on as the original string.
                    if (int.TryParse(value, out i) == true)
                        control.myComboBox.SelectedValue = i;
                    else
                        control.myComboBox.SelectedValue = value;
                }
            }
        }
        /// <summary>
        /// Chooses a branch by comparing the array's runtime type Name, which carries no namespace,
        /// with names such as "LEAD[]". For the KeyValuePair branch that name is
        /// "KeyValuePair`2[]", without type arguments. An array of any other element type ends with
        /// the list cleared, nothing added and no selection requested.
        /// </summary>
        public void Add(Array array)
        {
            // Clearing first makes repeated loads replace the list rather than append to it.
            control.myComboBox.Items.Clear();
            if (array.GetType().Name == typeof(LEAD).Name+"[]")
            {
                foreach (LEAD value in array)
                {
                    // The localization key comes from the lower-cased member name; a member named
                    // X would look up "enumeration.lead.x". The LEAD value itself is kept as Tag,
                    // so SelectedTag returns its name.
                    string str = ResourceLocalizer.LocalizeString("enumeration.lead." + value.ToString().ToLowerInvariant());                    
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = value;
                    item.Content = str;
                    control.myComboBox.Items.Add(item);
                }
                control.myComboBox.SelectedValue = Enumeration.LEADS_VIEW._Undefined.ToString();
            }
            else if (array.GetType().Name == typeof(Enumeration.LEADS_VIEW).Name + "[]")
            {
                foreach (Enumeration.LEADS_VIEW value in array)
                {
                    // _3, _6, _9 and _12 are skipped, so these members can be neither shown nor
                    // selected through this list.
                    if (value == Enumeration.LEADS_VIEW._3
                        || value == Enumeration.LEADS_VIEW._6
                        || value == Enumeration.LEADS_VIEW._9
                        || value == Enumeration.LEADS_VIEW._12)
                        continue;
                    // The leading underscore of a member name stays in the key: _Undefined looks
                    // up "enumeration.leads_view._undefined".
                    string str = ResourceLocalizer.LocalizeString("enumeration.leads_view." + value.ToString().ToLowerInvariant());
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = value;
                    item.Content = str;
                    control.myComboBox.Items.Add(item);
                }
                control.myComboBox.SelectedValue = Enumeration.LEADS_VIEW._Undefined.ToString();
            }
            else if (array.GetType().Name == typeof(ITouchPlug).Name + "[]")
            {
                
                // Each plugin is shown by its Description and keyed by its Name in Tag, so
                // SelectedTag yields the chosen plugin's Name.
                foreach (ITouchPlug value in array)
                {                    
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = value.Name;
                    item.Content = value.Description;
                    control.myComboBox.Items.Add(item);
                }
                control.myComboBox.SelectedValue = string.Empty;
            }
            else if (array.GetType().Name == typeof(KeyValuePair<string, string>[]).Name)
            {
                // Shows the Key and keeps the Value as Tag, the reverse of Add(Dictionary). A null
                // Value is stored as an empty string, so SelectedTag never calls ToString on null.
                foreach (KeyValuePair<string, string> value in array)
                {                    
                    ComboBoxItem item = new ComboBoxItem();
                    if(value.Value!=null)
                        item.Tag = value.Value;
                    else
                        item.Tag = string.Empty;
                    item.Content = value.Key;
                    control.myComboBox.Items.Add(item);
                }
                control.myComboBox.SelectedValue = string.Empty;
            }
            else if (array.GetType().Name == typeof(string).Name + "[]")
            {
                // Each string serves as both the text and the Tag, so SelectedTag returns exactly
                // the text shown.
                foreach (string value in array)
                {
                   ComboBoxItem item = new ComboBoxItem();
                    item.Tag = value;
                    item.Content = value;
                    control.myComboBox.Items.Add(item);
                }
                control.myComboBox.SelectedValue = string.Empty;
            }
        }
        /// <summary>
        /// Fills the list with the members of the given enum type, matched by its short Name alone.
        /// A type that matches no branch leaves the list cleared and empty.
        /// </summary>
        public void Add(Type type)
        {
            control.myComboBox.Items.Clear();
            if (type.Name == typeof(Enumeration.PRINT_MAN_OUTPUT).Name)
            {
                // Enum.GetValues returns members ordered by underlying value, and Distinct drops
                // repeated values. If two member names share one number, only one item appears,
                // labeled by whichever name ToString gives for that number.
                foreach (Enumeration.PRINT_MAN_OUTPUT value in Enum.GetValues(typeof(Enumeration.PRINT_MAN_OUTPUT)).Cast<Enumeration.PRINT_MAN_OUTPUT>().Distinct())
                {
                    // The key is the prefix plus the lower-cased member name; Both looks up
                    // "enumeration.print_man_output.both".
                    string str = ResourceLocalizer.LocalizeString("enumeration.print_man_output." + value.ToString().ToLowerInvariant());
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = value;
                    item.Content = str;
                    control.myComboBox.Items.Add(item);
                }
                // Most branches end by requesting a default member by its name as a string. Which
                // item that actually selects depends on how myComboBox resolves SelectedValue
                // against its items.
                control.myComboBox.SelectedValue = Enumeration.PRINT_MAN_OUTPUT.Both.ToString();
            }
            else if (type.Name == typeof(Enumeration.PATIENT_RACE).Name)
            {
                foreach (Enumeration.PATIENT_RACE value in Enum.GetValues(typeof(Enumeration.PATIENT_RACE)).Cast<Enumeration.PATIENT_RACE>().Distinct())
                {
                    string str = ResourceLocalizer.LocalizeString("enumeration.patient_race." + value.ToString().ToLowerInvariant());
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = value;
                    item.Content = str;
                    control.myComboBox.Items.Add(item);
                }
                control.myComboBox.SelectedValue = Enumeration.PATIENT_RACE._0.ToString();
            }
            else if (type.Name == typeof(Enumeration.PATIENT_GENDER).Name)
            {
                foreach (Enumeration.PATIENT_GENDER value in Enum.GetValues(typeof(Enumeration.PATIENT_GENDER)).Cast<Enumeration.PATIENT_GENDER>().Distinct())
                {
                    string str = ResourceLocalizer.LocalizeString("enumeration.patient_gender." + value.ToString().ToLowerInvariant());
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = value;
                    item.Content = str;
                    control.myComboBox.Items.Add(item);
                }
                control.myComboBox.SelectedValue = Enumeration.PATIENT_GENDER._Undefined.ToString();
            }
            else if (type.Name == typeof(SAMPLE_RESOLUTION).Name)
            {
                // This enum is not nested in Enumeration, yet its keys still begin with
                // "enumeration.sample_resolution."
                foreach (SAMPLE_RESOLUTION value in Enum.GetValues(typeof(SAMPLE_RESOLUTION)).Cast<SAMPLE_RESOLUTION>().Distinct())
                {
                    string str = ResourceLocalizer.LocalizeString("enumeration.sample_resolution." + value.ToString().ToLowerInvariant());
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = value;
                    item.Content = str;
                    control.myComboBox.Items.Add(item);
                }
                control.myComboBox.SelectedValue = SAMPLE_RESOLUTION.HZ500.ToString();
            }
            else if (type.Name == typeof(Enumeration.GRID).Name)
            {
                foreach (Enumeration.GRID value in Enum.GetValues(typeof(Enumeration.GRID)).Cast<Enumeration.GRID>().Distinct())
                {
                    string str = ResourceLocalizer.LocalizeString("enumeration.grid." + value.ToString().ToLowerInvariant());
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = value;
                    item.Content = str;
                    control.myComboBox.Items.Add(item);
                }
                control.myComboBox.SelectedValue = Enumeration.GRID._Undefined.ToString();
            }
            else if (type.Name == typeof(Enumeration.LEADS_VIEW).Name)
            {
                foreach (Enumeration.LEADS_VIEW value in Enum.GetValues(typeof(Enumeration.LEADS_VIEW)).Cast<Enumeration.LEADS_VIEW>().Distinct())
                {
                    // Besides _3, _6, _9 and _12, which the Add(Array) LEADS_VIEW branch also
                    // skips, this list leaves out _3x4Std_1.
                    if (value == Enumeration.LEADS_VIEW._3x4Std_1
                        || value == Enumeration.LEADS_VIEW._3
                        || value == Enumeration.LEADS_VIEW._6
                        || value == Enumeration.LEADS_VIEW._9
                        || value == Enumeration.LEADS_VIEW._12)
                        continue;
                    string str = ResourceLocalizer.LocalizeString("enumeration.leads_view." + value.ToString().ToLowerInvariant());
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = value;
                    item.Content = str;
                    control.myComboBox.Items.Add(item);
                }
                control.myComboBox.SelectedValue = Enumeration.LEADS_VIEW._Undefined.ToString();
            }
            else if (type.Name == typeof(Enumeration.LEADS_ORDER).Name)
            {
                foreach (Enumeration.LEADS_ORDER value in Enum.GetValues(typeof(Enumeration.LEADS_ORDER)).Cast<Enumeration.LEADS_ORDER>().Distinct())
                {
                    string str = ResourceLocalizer.LocalizeString("enumeration.leads_order." + value.ToString().ToLowerInvariant());
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = value;
                    item.Content = str;
                    control.myComboBox.Items.Add(item);
                }
                control.myComboBox.SelectedValue = Enumeration.LEADS_ORDER._Undefined.ToString();
            }
            else if (type.Name == typeof(Enumeration.ACFreq).Name)
            {
                foreach (Enumeration.ACFreq value in Enum.GetValues(typeof(Enumeration.ACFreq)).Cast<Enumeration.ACFreq>().Distinct())
                {
                    string str = ResourceLocalizer.LocalizeString("enumeration.acfreq." + value.ToString().ToLowerInvariant());
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = value;
                    item.Content = str;
                    control.myComboBox.Items.Add(item);
                }
                control.myComboBox.SelectedValue = Enumeration.ACFreq._50.ToString();
            }
            else if (type.Name == typeof(Enumeration.HPFreq).Name)
            {
                foreach (Enumeration.HPFreq value in Enum.GetValues(typeof(Enumeration.HPFreq)).Cast<Enumeration.HPFreq>().Distinct())
                {
                    string str = ResourceLocalizer.LocalizeString("enumeration.hpfreq." + value.ToString().ToLowerInvariant());
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = value;
                    item.Content = str;
                    control.myComboBox.Items.Add(item);
                }
                control.myComboBox.SelectedValue = Enumeration.HPFreq._0_67.ToString();
            }
            else if (type.Name == typeof(Enumeration.LPFreq).Name)
            {
                foreach (Enumeration.LPFreq value in Enum.GetValues(typeof(Enumeration.LPFreq)).Cast<Enumeration.LPFreq>().Distinct())
                {
                    // _300 is never offered, so this list cannot select it. The default requested
                    // below is _25.
                    if (value == Enumeration.LPFreq._300)
                        continue;
                    string str = ResourceLocalizer.LocalizeString("enumeration.lpfreq." + value.ToString().ToLowerInvariant());
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = value;
                    item.Content = str;
                    control.myComboBox.Items.Add(item);
                }
                control.myComboBox.SelectedValue = Enumeration.LPFreq._25.ToString();
            }
            else if (type.Name == typeof(Enumeration.RATE).Name)
            {
                foreach (Enumeration.RATE value in Enum.GetValues(typeof(Enumeration.RATE)).Cast<Enumeration.RATE>().Distinct())
                {
                    string str = ResourceLocalizer.LocalizeString("enumeration.rate." + value.ToString().ToLowerInvariant());
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = value;
                    item.Content = str;
                    control.myComboBox.Items.Add(item);
                }
                // The default is the result of Utilities.ParseRATE for RATE._25, turned into text.
                // The RATE_PRINT branch below passes the double 25.0 to ParseRATE instead.
                control.myComboBox.SelectedValue = Utilities.ParseRATE(Enumeration.RATE._25).ToString();
            }
            else if (type.Name == typeof(Enumeration.RATE_PRINT).Name)
            {
                foreach (Enumeration.RATE_PRINT value1 in Enum.GetValues(typeof(Enumeration.RATE_PRINT)).Cast<Enumeration.RATE_PRINT>().Distinct())
                {
                    // Each RATE_PRINT member is converted to the RATE with the same underlying
                    // number, so both the label key and the Tag use RATE's names and SelectedTag
                    // reports RATE names. A number with no RATE name gives its digits from
                    // ToString; 7 would look up "enumeration.rate.7".
                    Enumeration.RATE value = (Enumeration.RATE)value1;
                    string str = ResourceLocalizer.LocalizeString("enumeration.rate." + value.ToString().ToLowerInvariant());
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = value;
                    item.Content = str;
                    control.myComboBox.Items.Add(item);
                }
                control.myComboBox.SelectedValue = Utilities.ParseRATE(25.0).ToString();
            }
            else if (type.Name == typeof(Enumeration.GAIN).Name)
            {
                foreach (Enumeration.GAIN value in Enum.GetValues(typeof(Enumeration.GAIN)).Cast<Enumeration.GAIN>().Distinct())
                {
                    string str = ResourceLocalizer.LocalizeString("enumeration.gain." + value.ToString().ToLowerInvariant());
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = value;
                    item.Content = str;
                    control.myComboBox.Items.Add(item);
                }
                // As with RATE, the default is whatever Utilities.ParseGAIN returns for GAIN._10,
                // turned into text before it is assigned.
                control.myComboBox.SelectedValue = Utilities.ParseGAIN(Enumeration.GAIN._10).ToString();
            }
            else if (type.Name == typeof(Enumeration.LANGUAGE).Name)
            {
                foreach (Enumeration.LANGUAGE value in Enum.GetValues(typeof(Enumeration.LANGUAGE)).Cast<Enumeration.LANGUAGE>().Distinct())
                {
                    string str = ResourceLocalizer.LocalizeString("enumeration.language." + value.ToString().ToLowerInvariant());
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = value;
                    item.Content = str;
                    control.myComboBox.Items.Add(item);
                }
                control.myComboBox.SelectedValue = Enumeration.LANGUAGE.italian.ToString();
            }
            else if (type.Name == typeof(Enumeration.CONNECTIVITY).Name)
            {
                foreach (Enumeration.CONNECTIVITY value in Enum.GetValues(typeof(Enumeration.CONNECTIVITY)).Cast<Enumeration.CONNECTIVITY>().Distinct())
                {
                    string str = ResourceLocalizer.LocalizeString("enumeration.connectivity." + value.ToString().ToLowerInvariant());
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = value;
                    item.Content = str;
                    control.myComboBox.Items.Add(item);
                }
                control.myComboBox.SelectedValue = Enumeration.CONNECTIVITY.Local.ToString();
            }
            else if (type.Name == typeof(Enumeration.INTERPRETATION_TYPE).Name)
            {
                foreach (Enumeration.INTERPRETATION_TYPE value in Enum.GetValues(typeof(Enumeration.INTERPRETATION_TYPE)).Cast<Enumeration.INTERPRETATION_TYPE>().Distinct())
                {
                    string str = ResourceLocalizer.LocalizeString("enumeration.interpretation_type." + value.ToString().ToLowerInvariant());
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = value;
                    item.Content = str;
                    control.myComboBox.Items.Add(item);
                }
                control.myComboBox.SelectedValue = Enumeration.INTERPRETATION_TYPE.EXTENDED.ToString();
            }
            else if (type.Name == typeof(Enumeration.INTERPRETATION).Name)
            {
                foreach (Enumeration.INTERPRETATION value in Enum.GetValues(typeof(Enumeration.INTERPRETATION)).Cast<Enumeration.INTERPRETATION>().Distinct())
                {
                    string str = ResourceLocalizer.LocalizeString("enumeration.interpretation." + value.ToString().ToLowerInvariant());
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = value;
                    item.Content = str;
                    control.myComboBox.Items.Add(item);
                }
                control.myComboBox.SelectedValue = Enumeration.INTERPRETATION.General.ToString();
            }
            else if (type.Name == typeof(Enumeration.GRID_COLOR).Name)
            {
                foreach (Enumeration.GRID_COLOR value in Enum.GetValues(typeof(Enumeration.GRID_COLOR)).Cast<Enumeration.GRID_COLOR>().Distinct())
                {
                    string str = ResourceLocalizer.LocalizeString("enumeration.grid_color." + value.ToString().ToLowerInvariant());
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = value;
                    item.Content = str;
                    control.myComboBox.Items.Add(item);
                }
                control.myComboBox.SelectedValue = Enumeration.GRID_COLOR.Pink.ToString();
            }
            else if (type.Name == typeof(Enumeration.EXTRA_COPIES).Name)
            {
                foreach (Enumeration.EXTRA_COPIES value in Enum.GetValues(typeof(Enumeration.EXTRA_COPIES)).Cast<Enumeration.EXTRA_COPIES>().Distinct())
                {
                    string str = ResourceLocalizer.LocalizeString("enumeration.extra_copies." + value.ToString().ToLowerInvariant());
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = value;
                    item.Content = str;
                    control.myComboBox.Items.Add(item);
                }
                // Starting here, several branches assign the enum value itself rather than its
                // name. myComboBox therefore compares against a boxed enum, not a string, when it
                // resolves the selection.
                control.myComboBox.SelectedValue = Enumeration.EXTRA_COPIES._0;
            }
            else if (type.Name == typeof(Enumeration.EXAM_OVERALL).Name)
            {
                foreach (Enumeration.EXAM_OVERALL value in Enum.GetValues(typeof(Enumeration.EXAM_OVERALL)).Cast<Enumeration.EXAM_OVERALL>().Distinct())
                {
                    string str = ResourceLocalizer.LocalizeString("enumeration.exam_overall." + value.ToString().ToLowerInvariant());
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = value;
                    item.Content = str;
                    control.myComboBox.Items.Add(item);
                }
                control.myComboBox.SelectedValue = Enumeration.EXAM_OVERALL._Revised;
            }
            else if (type.Name == typeof(Enumeration.PATIENT_WEIGHT).Name)
            {
                foreach (Enumeration.PATIENT_WEIGHT value in Enum.GetValues(typeof(Enumeration.PATIENT_WEIGHT)).Cast<Enumeration.PATIENT_WEIGHT>().Distinct())
                {
                    string str = ResourceLocalizer.LocalizeString("enumeration.patient_weight." + value.ToString().ToLowerInvariant());
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = value;
                    item.Content = str;
                    control.myComboBox.Items.Add(item);
                }
                control.myComboBox.SelectedValue = Enumeration.PATIENT_WEIGHT._Kilogram;
            }
            else if (type.Name == typeof(Enumeration.PATIENT_HEIGHT).Name)
            {
                foreach (Enumeration.PATIENT_HEIGHT value in Enum.GetValues(typeof(Enumeration.PATIENT_HEIGHT)).Cast<Enumeration.PATIENT_HEIGHT>().Distinct())
                {
                    string str = ResourceLocalizer.LocalizeString("enumeration.patient_height." + value.ToString().ToLowerInvariant());
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = value;
                    item.Content = str;
                    control.myComboBox.Items.Add(item);
                }
                control.myComboBox.SelectedValue = Enumeration.PATIENT_HEIGHT._Centimeter;
            }
            else if (type.Name == typeof(Enumeration.ACCESSION_NUMBER).Name)
            {
                foreach (Enumeration.ACCESSION_NUMBER value in Enum.GetValues(typeof(Enumeration.ACCESSION_NUMBER)).Cast<Enumeration.ACCESSION_NUMBER>().Distinct())
                {
                    string str = ResourceLocalizer.LocalizeString("enumeration.accession_number." + value.ToString().ToLowerInvariant());
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = value;
                    item.Content = str;
                    control.myComboBox.Items.Add(item);
                }
                // The default is assigned as an enum value, like the branches after EXTRA_COPIES,
                // not as its name.
                control.myComboBox.SelectedValue = Enumeration.ACCESSION_NUMBER.EmpityOrWhitespace;
            }
            else if (type.Name == typeof(Enumeration.HDPLUS_POWEROFF).Name)
            {
                foreach (Enumeration.HDPLUS_POWEROFF value in Enum.GetValues(typeof(Enumeration.HDPLUS_POWEROFF)).Cast<Enumeration.HDPLUS_POWEROFF>().Distinct())
                {
                    string str = ResourceLocalizer.LocalizeString("enumeration.hdplus_poweroff." + value.ToString().ToLowerInvariant());
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = value;
                    item.Content = str;
                    control.myComboBox.Items.Add(item);
                }
                control.myComboBox.SelectedValue = Enumeration.HDPLUS_POWEROFF.DEFAULT;
            }
            else if (type.Name == typeof(Enumeration.AGE_TYPE).Name)
            {
                foreach (Enumeration.AGE_TYPE value in Enum.GetValues(typeof(Enumeration.AGE_TYPE)).Cast<Enumeration.AGE_TYPE>().Distinct())
                {
                    string str = ResourceLocalizer.LocalizeString("enumeration.age_type." + value.ToString().ToLowerInvariant());
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = value;
                    item.Content = str;
                    control.myComboBox.Items.Add(item);
                }
                // This branch goes back to requesting the default by its name as a string.
                control.myComboBox.SelectedValue = Enumeration.AGE_TYPE.YEAR.ToString();
            }
            else if (type.Name == typeof(Enumeration.LEAD_EXTRA_PRESET).Name)
            {
                foreach (Enumeration.LEAD_EXTRA_PRESET value in Enum.GetValues(typeof(Enumeration.LEAD_EXTRA_PRESET)).Cast<Enumeration.LEAD_EXTRA_PRESET>().Distinct())
                {
                    string str = ResourceLocalizer.LocalizeString("enumeration.lead_extra_preset." + value.ToString().ToLowerInvariant());
                    ComboBoxItem item = new ComboBoxItem();
                    item.Tag = value;
                    item.Content = str;
                    control.myComboBox.Items.Add(item);
                }
                // The last enum branch. Any enum type not listed above falls through with the list
                // already cleared and no items added.
                control.myComboBox.SelectedValue = Enumeration.LEAD_EXTRA_PRESET._0.ToString();
            }
        }
        /// <summary>
        /// Shows each dictionary Value and keeps its Key as Tag. Items follow the dictionary's
        /// enumeration order. After loading, the first item's Content is requested as
        /// SelectedValue.
        /// </summary>
        public void Add(Dictionary<string, string> dictionaryObjects)
        {
			control.myComboBox.Items.Clear();
            foreach(KeyValuePair<string,string> obj in dictionaryObjects)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = obj.Value;
                item.Tag = obj.Key;
                control.myComboBox.Items.Add(item);
            }
            // The Count check keeps Items[0] from being read on an empty list. An empty dictionary
            // therefore leaves no selection requested.
            if(control.myComboBox.Items.Count > 0)
                control.myComboBox.SelectedValue = ((ComboBoxItem)control.myComboBox.Items[0]).Content;
        }
        /// <summary>
        /// Works like Add(Dictionary), except that each string is both the text and the Tag.
        /// Calling ToString on a string returns the same string.
        /// </summary>
        public void Add(List<string> listObjects)
        {
			control.myComboBox.Items.Clear();
            foreach (string obj in listObjects)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = obj.ToString();
                item.Tag = obj.ToString();
                control.myComboBox.Items.Add(item);
            }
            // The first item's text is requested as the starting selection only when the list is
            // not empty, as in Add(Dictionary).
            if(control.myComboBox.Items.Count > 0)
                control.myComboBox.SelectedValue = ((ComboBoxItem)control.myComboBox.Items[0]).Content;
        }
    }
}
