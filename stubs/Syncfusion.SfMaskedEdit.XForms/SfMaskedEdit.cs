// Stand-in for Syncfusion's SfMaskedEdit (Syncfusion.SfMaskedEdit.XForms, not available here).
// An Entry whose text is shaped by Mask ('0' takes one digit, any other mask character is a
// literal) and whose Value (two-way by default) holds the input in the ValueMaskFormat form.
using System.Text;
using Xamarin.Forms;

namespace Syncfusion.XForms.MaskedEdit
{
    public enum InputValidationMode
    {
        KeyPress,
        LostFocus
    }

    public enum MaskFormat
    {
        ExcludePromptAndLiterals,
        IncludePrompt,
        IncludeLiterals,
        IncludePromptAndLiterals
    }

    public class SfMaskedEdit : Entry
    {
        const char DigitSlot = '0';
        const char PromptChar = '_';

        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(object), typeof(SfMaskedEdit), null, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((SfMaskedEdit)bindable).OnValueChanged(newValue));

        public static readonly BindableProperty MaskProperty =
            BindableProperty.Create(nameof(Mask), typeof(string), typeof(SfMaskedEdit), null,
                propertyChanged: (bindable, oldValue, newValue) => ((SfMaskedEdit)bindable).Reformat());

        public static readonly BindableProperty ValidationModeProperty =
            BindableProperty.Create(nameof(ValidationMode), typeof(InputValidationMode), typeof(SfMaskedEdit), InputValidationMode.KeyPress);

        public static readonly BindableProperty ValueMaskFormatProperty =
            BindableProperty.Create(nameof(ValueMaskFormat), typeof(MaskFormat), typeof(SfMaskedEdit), MaskFormat.ExcludePromptAndLiterals,
                propertyChanged: (bindable, oldValue, newValue) => ((SfMaskedEdit)bindable).Reformat());

        bool _updating;

        /// <summary>
        /// The input in the ValueMaskFormat form; with ExcludePromptAndLiterals, the bare digits.
        /// Setting it shows it through the mask.
        /// </summary>
        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// '0' takes one digit; every other character is a literal shown between the digits.
        /// </summary>
        public string Mask
        {
            get { return (string)GetValue(MaskProperty); }
            set { SetValue(MaskProperty, value); }
        }

        public InputValidationMode ValidationMode
        {
            get { return (InputValidationMode)GetValue(ValidationModeProperty); }
            set { SetValue(ValidationModeProperty, value); }
        }

        public MaskFormat ValueMaskFormat
        {
            get { return (MaskFormat)GetValue(ValueMaskFormatProperty); }
            set { SetValue(ValueMaskFormatProperty, value); }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == TextProperty.PropertyName && !_updating)
                Reformat();
        }

        // Typed text: mask it and derive Value from it.
        void Reformat()
        {
            if (Text == null)
                return;

            var digits = Digits(Text);
            Update(Format(digits, true, false), ValueOf(digits));
        }

        // Value set from outside: show it through the mask.
        void OnValueChanged(object newValue)
        {
            if (_updating)
                return;

            var digits = Digits(newValue?.ToString());
            Update(Format(digits, true, false), null);
        }

        void Update(string text, object value)
        {
            _updating = true;
            try
            {
                Text = text;
                if (value != null)
                    Value = value;
            }
            finally
            {
                _updating = false;
            }
        }

        // The digits of the input, as many as the mask has digit slots.
        string Digits(string input)
        {
            var sb = new StringBuilder();
            if (input == null)
                return "";

            var slots = Mask == null ? int.MaxValue : Mask.Split(DigitSlot).Length - 1;
            foreach (var c in input)
            {
                if (sb.Length == slots)
                    break;
                if (char.IsDigit(c))
                    sb.Append(c);
            }

            return sb.ToString();
        }

        // Lays the digits into the mask. Without prompts, the text ends at the last digit.
        string Format(string digits, bool literals, bool prompts)
        {
            if (string.IsNullOrEmpty(Mask))
                return digits;

            var sb = new StringBuilder();
            var next = 0;
            foreach (var m in Mask)
            {
                if (!prompts && next == digits.Length)
                    break;

                if (m == DigitSlot)
                    sb.Append(next < digits.Length ? digits[next++] : PromptChar);
                else if (literals)
                    sb.Append(m);
            }

            return sb.ToString();
        }

        string ValueOf(string digits)
        {
            switch (ValueMaskFormat)
            {
                case MaskFormat.IncludePrompt:
                    return Format(digits, false, true);
                case MaskFormat.IncludeLiterals:
                    return Format(digits, true, false);
                case MaskFormat.IncludePromptAndLiterals:
                    return Format(digits, true, true);
                default:
                    return digits;
            }
        }
    }
}
