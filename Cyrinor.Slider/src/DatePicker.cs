using System;

namespace Cyrinor.uicontrols
{
    /// <summary>
    /// A Xamarin.Forms date picker whose date may be empty: SelectedDate is null until a date is
    /// set or picked, and setting it to null clears it. Name tells the pickers apart in shared
    /// handlers.
    /// </summary>
    public class DatePicker : Xamarin.Forms.DatePicker
    {
        private DateTime? selectedDate;

        public DatePicker()
        {
            DateSelected += (sender, e) => selectedDate = e.NewDate;
        }

        public string Name { get; set; }

        public DateTime? SelectedDate
        {
            get { return selectedDate; }
            set
            {
                if (value.HasValue)
                {
                    Date = value.Value;
                }
                selectedDate = value;
            }
        }
    }
}
