// Stand-in for Syncfusion's SfTextInputLayout (Syncfusion.Core.XForms, not available here).
// A ContentView that shows its InputView; the decoration properties the pages and styles set
// are kept as bindable properties.
using Xamarin.Forms;

namespace Syncfusion.XForms.TextInputLayout
{
    public enum ContainerType
    {
        Outlined
    }

    /// <summary>
    /// Wraps one input view (Entry, Picker, DatePicker, ...) under a hint. The input view is this
    /// view's content, so it inherits the BindingContext.
    /// </summary>
    [ContentProperty(nameof(InputView))]
    public class SfTextInputLayout : ContentView
    {
        public static readonly BindableProperty InputViewProperty =
            BindableProperty.Create(nameof(InputView), typeof(View), typeof(SfTextInputLayout), null,
                propertyChanged: (bindable, oldValue, newValue) => ((SfTextInputLayout)bindable).Content = (View)newValue);

        public static readonly BindableProperty HintProperty =
            BindableProperty.Create(nameof(Hint), typeof(string), typeof(SfTextInputLayout), null);

        public static readonly BindableProperty HelperTextProperty =
            BindableProperty.Create(nameof(HelperText), typeof(string), typeof(SfTextInputLayout), null);

        public static readonly BindableProperty IsHintAlwaysFloatedProperty =
            BindableProperty.Create(nameof(IsHintAlwaysFloated), typeof(bool), typeof(SfTextInputLayout), false);

        public static readonly BindableProperty EnablePasswordVisibilityToggleProperty =
            BindableProperty.Create(nameof(EnablePasswordVisibilityToggle), typeof(bool), typeof(SfTextInputLayout), false);

        public static readonly BindableProperty CharMaxLengthProperty =
            BindableProperty.Create(nameof(CharMaxLength), typeof(int), typeof(SfTextInputLayout), int.MaxValue);

        public static readonly BindableProperty ShowCharCountProperty =
            BindableProperty.Create(nameof(ShowCharCount), typeof(bool), typeof(SfTextInputLayout), false);

        public static readonly BindableProperty FocusedColorProperty =
            BindableProperty.Create(nameof(FocusedColor), typeof(Color), typeof(SfTextInputLayout), Color.Default);

        public static readonly BindableProperty UnfocusedColorProperty =
            BindableProperty.Create(nameof(UnfocusedColor), typeof(Color), typeof(SfTextInputLayout), Color.Default);

        public static readonly BindableProperty ContainerBackgroundColorProperty =
            BindableProperty.Create(nameof(ContainerBackgroundColor), typeof(Color), typeof(SfTextInputLayout), Color.Default);

        public static readonly BindableProperty ContainerTypeProperty =
            BindableProperty.Create(nameof(ContainerType), typeof(ContainerType), typeof(SfTextInputLayout), ContainerType.Outlined);

        /// <summary>
        /// The wrapped input view, shown as this view's content.
        /// </summary>
        public View InputView
        {
            get { return (View)GetValue(InputViewProperty); }
            set { SetValue(InputViewProperty, value); }
        }

        public string Hint
        {
            get { return (string)GetValue(HintProperty); }
            set { SetValue(HintProperty, value); }
        }

        public string HelperText
        {
            get { return (string)GetValue(HelperTextProperty); }
            set { SetValue(HelperTextProperty, value); }
        }

        public bool IsHintAlwaysFloated
        {
            get { return (bool)GetValue(IsHintAlwaysFloatedProperty); }
            set { SetValue(IsHintAlwaysFloatedProperty, value); }
        }

        public bool EnablePasswordVisibilityToggle
        {
            get { return (bool)GetValue(EnablePasswordVisibilityToggleProperty); }
            set { SetValue(EnablePasswordVisibilityToggleProperty, value); }
        }

        public int CharMaxLength
        {
            get { return (int)GetValue(CharMaxLengthProperty); }
            set { SetValue(CharMaxLengthProperty, value); }
        }

        public bool ShowCharCount
        {
            get { return (bool)GetValue(ShowCharCountProperty); }
            set { SetValue(ShowCharCountProperty, value); }
        }

        public Color FocusedColor
        {
            get { return (Color)GetValue(FocusedColorProperty); }
            set { SetValue(FocusedColorProperty, value); }
        }

        public Color UnfocusedColor
        {
            get { return (Color)GetValue(UnfocusedColorProperty); }
            set { SetValue(UnfocusedColorProperty, value); }
        }

        public Color ContainerBackgroundColor
        {
            get { return (Color)GetValue(ContainerBackgroundColorProperty); }
            set { SetValue(ContainerBackgroundColorProperty, value); }
        }

        public ContainerType ContainerType
        {
            get { return (ContainerType)GetValue(ContainerTypeProperty); }
            set { SetValue(ContainerTypeProperty, value); }
        }
    }
}
