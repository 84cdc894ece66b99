/*
 * Checks the app's input controls one at a time. Each test runs its body through FormsHost.Run, so
 * every view is built and used on the host's main thread after Forms is initialised. It covers the
 * picker and radio lists, which are filled from an enum or a dictionary. It also covers the
 * slider's toggle, the max-length behaviours on Entry and Editor, and the nullable birth date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinor;
using Cyrinor.behavior;
using Cyrinor.uicontrols;
using Xamarin.Forms;

namespace Widgets.Tests
{
    public class InputTests
    {
        [Fact]
        public void Picker_SelectsByShownText_ReportsTheTag_AndRaisesItsEvents() => FormsHost.Run(() =>
        {
            viwPicker picker = new viwPicker() { Name = "pickGain" };
            // Adding the GAIN enum type fills the picker; the test expects three items from it.
            picker.Add(typeof(Enumeration.GAIN));
            Assert.Equal(3, picker.Count);

            List<object> changed = new List<object>();
            List<object> shared = new List<object>();
            EventHandler onShared = (sender, e) => shared.Add(sender);
            picker.SelectedIndexChanged += (sender, e) => changed.Add(sender);
            // This event is static and outlives the picker, so the finally block removes the
            // handler; otherwise it would also catch pickers in later tests.
            viwPicker.WpfPicker_SelectionChanged += onShared;
            try
            {
                // Selecting by shown text gives index 2 with tag "G_20", and the instance event
                // fires exactly once.
                picker.SelectedValue = "20 mm/mV";
                Assert.Equal("20 mm/mV", picker.SelectedValue);
                Assert.Equal("G_20", picker.SelectedTag);
                Assert.Equal(2, picker.SelectedIndex);
                Assert.Equal(new object[] { picker }, changed);
                // The shared event stays quiet until the owner opens its gate.
                Assert.Empty(shared);
                // Once isSelectionChanged is true, the next index change reaches the shared event,
                // with the picker as sender.
                picker.isSelectionChanged = true;
                picker.SelectedIndex = 0;
                Assert.Equal(new object[] { picker }, shared);
                Assert.Equal("G_5", picker.SelectedTag);

                // Text that is no item clears the selection.
                picker.SelectedValue = "7 mm/mV";
                // An unknown text sets the index to -1 and the tag to an empty string, not null.
                Assert.Equal(-1, picker.SelectedIndex);
                Assert.Equal(string.Empty, picker.SelectedTag);
            }
            finally
            {
                viwPicker.WpfPicker_SelectionChanged -= onShared;
            }

            // A dictionary shows its values, tags them with its keys and preselects the first.
            picker.Add(new Dictionary<string, string> { { "HD1", "Recorder one" }, { "HD2", "Recorder two" } });
            // A second Add replaces the selection with the dictionary's first entry, the value
            // "Recorder one" tagged "HD1".
            Assert.Equal(("Recorder one", "HD1"), (picker.SelectedValue, picker.SelectedTag));
            // Del removes an item by its shown text, which leaves one item.
            picker.Del("Recorder one");
            Assert.Equal(1, picker.Count);
        });

        [Fact]
        public void Radio_PreselectsTheFirstItem_AndReportsValueTagAndIndex() => FormsHost.Run(() =>
        {
            viwRadio radio = new viwRadio();
            radio.Add(new Dictionary<string, string> { { "A", "First" }, { "B", "Second" } });
            Assert.Equal(("First", "A", 0), (radio.SelectedValue, radio.SelectedTag, radio.SelectedIndex));
            // The padded " Second " still selects "Second", so the radio trims the text it is
            // given.
            radio.SelectedValue = " Second ";
            Assert.Equal(("Second", "B", 1), (radio.SelectedValue, radio.SelectedTag, radio.SelectedIndex));
            // An enum lists each value once, under its own name, and preselects the first.
            radio.Add(typeof(Enumeration.GRID_COLOR));
            // The expected count is taken from distinct numeric values, so enum names that share a
            // value count once.
            Assert.Equal(Enum.GetValues(typeof(Enumeration.GRID_COLOR)).Cast<int>().Distinct().Count(), radio.Count);
            Assert.Equal("COLOR", radio.SelectedTag);
        });

        [Fact]
        public void Slider_ReportsItsStateAsBool_AndRaisesToggled() => FormsHost.Run(() =>
        {
            viwSlider slider = new viwSlider();
            List<bool> toggled = new List<bool>();
            slider.Toggled += (sender, e) => toggled.Add(e.Value);
            // Setting isChecked in code also raises Toggled, which records the first true.
            slider.isChecked = true;
            Assert.True(slider.isChecked);
            // A tap on the control flips it.
            TapGestureRecognizer tap = slider.GestureRecognizers.OfType<TapGestureRecognizer>().Single();
            // SendTapped acts as a user tap: it flips the state to false and raises Toggled again,
            // giving true then false.
            tap.SendTapped(slider);
            Assert.False(slider.isChecked);
            Assert.Equal(new[] { true, false }, toggled);
        });

        [Fact]
        public void ScreenFields_CutTextToMaxLength_AndTheBirthDateMayBeEmpty() => FormsHost.Run(() =>
        {
            Entry entry = new Entry();
            // The behaviour cuts longer text down to MaxLength when Text is set: "123456" becomes
            // "1234".
            entry.Behaviors.Add(new MaxLengthValidator { MaxLength = 4 });
            entry.Text = "123456";
            Assert.Equal("1234", entry.Text);
            Editor editor = new Editor();
            editor.Behaviors.Add(new MaxLengthValidatorEditor { MaxLength = 3 });
            editor.Text = "abcdef";
            Assert.Equal("abc", editor.Text);

            Cyrinor.uicontrols.DatePicker birth = new Cyrinor.uicontrols.DatePicker();
            // A new date picker starts with no SelectedDate; setting it to null below clears it
            // again.
            Assert.False(birth.SelectedDate.HasValue);
            birth.Date = new DateTime(1970, 5, 4);
            Assert.Equal(new DateTime(1970, 5, 4), birth.SelectedDate);
            birth.SelectedDate = null;
            Assert.False(birth.SelectedDate.HasValue);
        });
    }
}
