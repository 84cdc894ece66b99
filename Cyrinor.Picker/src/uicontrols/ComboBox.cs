using System.Collections;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Cyrinor.uicontrols
{
    /// <summary>
    /// One entry of a ComboBox: Content is the text shown, Tag the key or enum value behind it.
    /// </summary>
    public class ComboBoxItem
    {
        public object Content { get; set; }
        public object Tag { get; set; }
    }

    /// <summary>
    /// The list of a viwPicker: a Xamarin.Forms Picker over ComboBoxItems that shows each item's
    /// Content. SelectedValue is the Content of the selected item; setting it selects the first
    /// item whose Content equals the value, or clears the selection when none does.
    /// </summary>
    public class ComboBox : Xamarin.Forms.Picker
    {
        private readonly ObservableCollection<ComboBoxItem> items = new ObservableCollection<ComboBoxItem>();

        public ComboBox()
        {
            ItemDisplayBinding = new Binding(nameof(ComboBoxItem.Content));
            ItemsSource = items;
        }

        public new IList Items
        {
            get { return items; }
        }

        public object SelectedValue
        {
            get { return (SelectedItem as ComboBoxItem)?.Content; }
            set
            {
                int index = -1;
                for (int i = 0; i < items.Count && index < 0; i++)
                {
                    if (object.Equals(items[i].Content, value))
                        index = i;
                }
                SelectedIndex = index;
            }
        }

        public bool IsEditable { get; set; }

        /// <summary>
        /// The text shown for the selection, empty when nothing is selected.
        /// </summary>
        public string Text
        {
            get { return (SelectedItem as ComboBoxItem)?.Content?.ToString() ?? string.Empty; }
        }

        public double MinWidth
        {
            get { return MinimumWidthRequest; }
            set { MinimumWidthRequest = value; }
        }
    }
}
