using Xamarin.Forms;

namespace Cyrinor.behavior
{
    /// <summary>
    /// Keeps the text of an Entry at most MaxLength characters: a longer text is cut back.
    /// </summary>
    public class MaxLengthValidator : MaxLengthValidator<Entry>
    {
    }

    /// <summary>
    /// The same limit for an Editor.
    /// </summary>
    public class MaxLengthValidatorEditor : MaxLengthValidator<Editor>
    {
    }

    public class MaxLengthValidator<T> : Behavior<T> where T : InputView
    {
        public int MaxLength { get; set; }

        protected override void OnAttachedTo(T bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.TextChanged += OnTextChanged;
        }

        protected override void OnDetachingFrom(T bindable)
        {
            bindable.TextChanged -= OnTextChanged;
            base.OnDetachingFrom(bindable);
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            if (e.NewTextValue != null && e.NewTextValue.Length > MaxLength)
            {
                ((T)sender).Text = e.NewTextValue.Substring(0, MaxLength);
            }
        }
    }
}
