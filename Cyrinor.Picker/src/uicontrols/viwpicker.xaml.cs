/*
 * A Xamarin.Forms view that wraps the myComboBox control and a Cyrinor.uicontrols.Picker helper
 * built around this view. Most properties, and Add and Del, forward to the helper, while
 * SelectedIndex, isEditable and Items go straight to the combo box. Each selection change on the
 * combo box raises the per-instance SelectedIndexChanged. Only when isSelectionChanged is true
 * does it then also raise the static WpfPicker_SelectionChanged, which is shared by all instances.
 */
using System;
using System.Collections;
using Xamarin.Forms;


namespace Cyrinor.uicontrols
{
    /// <summary>
    /// Logica di interazione per viwpicker.xaml
    /// </summary>
    public partial class viwPicker : ContentView
    {
        /// <summary>
        /// While false, selection changes still raise SelectedIndexChanged but not the static
        /// WpfPicker_SelectionChanged, so callers set it to true to opt in.
        /// </summary>
        public bool isSelectionChanged = false;
        private Cyrinor.uicontrols.Picker picker;

        /// <summary>
        /// Constructor
        /// </summary>
        public viwPicker()
        {
            InitializeComponent();
            // This runs after InitializeComponent, so myComboBox already exists when the helper is
            // given this view; every forwarding member below dereferences the helper.
            picker = new Cyrinor.uicontrols.Picker(this);
            // This is the only subscription, and without it neither selection event is ever
            // raised.
            myComboBox.SelectedIndexChanged += this.myComboBox_SelectionChanged;
        }

        #region DEFINIZIONE PROPRIETA'

        /// <summary>
        /// Property
        /// </summary>
        public int TabIndex
        {
            get
            {
                return picker.TabIndex;
            }
            set
            {
                picker.TabIndex = value;
            }
        }

        private void UserControl_ManipulationStarting(object sender, EventArgs e)
        {
            myComboBox.Focus();
        }

        #endregion

        #region EVENTI

        /// <summary>
        /// Because the event is static, one handler hears changes from every viwPicker instance;
        /// the sender and its Name tell them apart.
        /// </summary>
        public static event EventHandler WpfPicker_SelectionChanged;

        /// <summary>
        /// Raised by this picker for every change of its selection, with this picker as sender.
        /// </summary>
        public event EventHandler SelectedIndexChanged;


        private void myComboBox_SelectionChanged(object sender, EventArgs e)
        {
            // This is raised first and unconditionally, so per-instance subscribers see every
            // change even while the static event is suppressed.
            SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            if (!isSelectionChanged) return;
            WpfPicker_SelectionChanged?.Invoke(this, new EventArgs());
        }
        
        #endregion

        #region METODI PUBBLICI

        /// <summary>
        /// Returns the combo box's own item collection, not the helper's.
        /// </summary>
        public IList Items()
        {
            return myComboBox.Items;
        }

        public double MinWidth
        {
            get
            {
                return picker.MinWidth;
            }
            set
            {
                picker.MinWidth = value;
            }
        }

        /// <summary>
        /// Tells the pickers apart in shared handlers.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Reads and writes the combo box directly, so setting a different index raises the handler
        /// above and, with it, SelectedIndexChanged.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return myComboBox.SelectedIndex;
            }
            set
            {
                myComboBox.SelectedIndex = value;
            }
        }

        /// <summary>
        /// Read-only and taken from the helper, unlike SelectedIndex, which comes from the combo
        /// box.
        /// </summary>
        public System.Object SelectedItem
        {
            get
            {
                return picker.SelectedItem;
            }
        }
        
        public void Add(string value)
        {            
            picker.Add(value);
        }

        public int Count
        {
            get
            {
                return picker.Count;
            }
        }

        public bool isEditable
        {
            get
            {
                return myComboBox.IsEditable;
            }
            set
            {
                myComboBox.IsEditable = value;
            }
        }

        public void Del(string value)
        {
            picker.Del(value);
        }

        public string SelectedTag
        {
            get
            {
                return picker.SelectedTag;
            }
        }

        public string SelectedValue
        {
            get
            {
                return picker.SelectedValue;
            }
            set
            {
                picker.SelectedValue = value;
            }
        }

        #region Overloads Add

        /// <summary>
        /// Each overload hands its source straight to the helper, which decides how the entries
        /// become items.
        /// </summary>
        public void Add(System.Array array)
        {
            picker.Add(array);
        }

        public void Add(Type type)
        {
            picker.Add(type);
        }

        public void Add(System.Collections.Generic.Dictionary<string, string> dictionaryObjects)
        {
            picker.Add(dictionaryObjects);
        }

        public void Add(System.Collections.Generic.List<string> listObjects)
        {
            picker.Add(listObjects);
        }

        #endregion

        #endregion
    }
}
