using System.Collections;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Cyrinor.uicontrols
{
    /// <summary>
    /// One entry of a ListBox: Content is the text shown, Tag the key or enum value behind it.
    /// </summary>
    public class ListBoxItem
    {
        public object Content { get; set; }
        public object Tag { get; set; }
    }

    /// <summary>
    /// The list of a viwRadio: a Xamarin.Forms ListView over ListBoxItems that shows each item's
    /// Content. SelectedValue is the property named by SelectedValuePath of the selected item
    /// (the item itself when the path is empty); setting it selects the first item whose value
    /// equals it, or clears the selection when none does.
    /// </summary>
    public class ListBox : ListView
    {
        private readonly ObservableCollection<ListBoxItem> items = new ObservableCollection<ListBoxItem>();

        public ListBox()
        {
            ItemTemplate = new DataTemplate(typeof(TextCell));
            ItemTemplate.SetBinding(TextCell.TextProperty, nameof(ListBoxItem.Content));
            ItemsSource = items;
        }

        public new IList Items
        {
            get { return items; }
        }

        public string SelectedValuePath { get; set; }

        private object ValueOf(object item)
        {
            if (item == null || string.IsNullOrEmpty(SelectedValuePath))
                return item;
            return typeof(ListBoxItem).GetProperty(SelectedValuePath).GetValue(item);
        }

        public object SelectedValue
        {
            get { return ValueOf(SelectedItem); }
            set
            {
                object selected = null;
                foreach (ListBoxItem item in items)
                {
                    if (object.Equals(ValueOf(item), value))
                    {
                        selected = item;
                        break;
                    }
                }
                SelectedItem = selected;
            }
        }

        /// <summary>
        /// -1 when nothing is selected.
        /// </summary>
        public int SelectedIndex
        {
            get { return SelectedItem == null ? -1 : items.IndexOf((ListBoxItem)SelectedItem); }
        }

        public double MinWidth
        {
            get { return MinimumWidthRequest; }
            set { MinimumWidthRequest = value; }
        }
    }
}
