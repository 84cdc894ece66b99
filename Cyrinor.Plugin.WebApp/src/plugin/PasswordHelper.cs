/*
 * Attached properties that mirror a bound password into an Entry's Text and copy typed text back
 * into that property. A binding on Password pushes values in through OnPasswordPropertyChanged. A
 * TextChanged handler pushes typed text out; it is hooked by that callback or by setting Attach to
 * true. A private per-Entry IsUpdating flag is raised only while the handler writes Password, so
 * the value is not echoed back into Text.
 */
using Xamarin.Forms;

namespace Cyrinor.plugin
{
    /// <summary>
    /// Attached properties that carry the bound password into the password Entry and the
    /// typed text back, without feeding each change into the other.
    /// </summary>
    public static class PasswordHelper
    {
        public static readonly BindableProperty PasswordProperty = 
            BindableProperty.CreateAttached(
                "Password",
                typeof(string),
                typeof(PasswordHelper),
                string.Empty, propertyChanged: OnPasswordPropertyChanged
            );
        public static readonly BindableProperty AttachProperty =
            BindableProperty.CreateAttached(
                "Attach", 
                typeof(bool),
                typeof(PasswordHelper),
                false, propertyChanged: Attach
            );

        /// <summary>
        /// Private per-Entry flag, true only during PasswordChanged, so the property callback can
        /// tell that the change came from typing.
        /// </summary>
        private static readonly BindableProperty IsUpdatingProperty = 
            BindableProperty.CreateAttached(
				"IsUpdating", 
                typeof(bool),
				typeof(PasswordHelper), false
			);

        public static void SetAttach(BindableObject dp, bool value)
        {
            dp.SetValue(AttachProperty, value);
        }
        public static bool GetAttach(BindableObject dp)
        {
            return (bool)dp.GetValue(AttachProperty);
        }
        public static string GetPassword(BindableObject dp)
        {
            return (string)dp.GetValue(PasswordProperty);
        }
        public static void SetPassword(BindableObject dp, string value)
        {
            dp.SetValue(PasswordProperty, value);
        }

        private static bool GetIsUpdating(BindableObject dp)
        {
            return (bool)dp.GetValue(IsUpdatingProperty);
        }
        private static void SetIsUpdating(BindableObject dp, bool value)
        {
            dp.SetValue(IsUpdatingProperty, value);
        }

        private static void OnPasswordPropertyChanged(BindableObject sender, object oldValue, object newValue)
        {
            Entry passwordBox = sender as Entry;
            // Unhooking first leaves a single subscription after repeated changes, since removing
            // an absent handler does nothing. It also keeps the Text write below from re-entering
            // PasswordChanged.
            passwordBox.TextChanged -= PasswordChanged;

            if (!GetIsUpdating(passwordBox))
            {
                passwordBox.Text = (string)newValue;
            }

            passwordBox.TextChanged += PasswordChanged;
        }
        private static void Attach(BindableObject sender, object oldValue, object newValue)
        {
            Entry passwordBox = sender as Entry;

            if (passwordBox == null)
                return;

            // Both old and new values are checked, so switching Attach from true to false unhooks
            // once and switching from false to true hooks once.
            if ((bool)oldValue)
            {
                passwordBox.TextChanged -= PasswordChanged;
            }

            if ((bool)newValue)
            {
                passwordBox.TextChanged += PasswordChanged;
            }
        }

        private static void PasswordChanged(object sender, TextChangedEventArgs e)
        {
            Entry passwordBox = sender as Entry;
            // The flag must wrap SetPassword; without it the callback would rewrite Text while the
            // user is typing.
            SetIsUpdating(passwordBox, true);
            SetPassword(passwordBox, passwordBox.Text);
            SetIsUpdating(passwordBox, false);
        }
    }
}
