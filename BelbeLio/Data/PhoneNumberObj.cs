/*
 * A phone number record that can be serialized and raises PropertyChanged only when a property's
 * stored value actually changes. Each setter compares the old and new value, stores the new one
 * and passes its own property name to OnPropertyChanged. FormattedComplete reads the current
 * fields to build one display string.
 */
using System;
using System.Text;
using System.ComponentModel;

namespace BelbeLio.Data
{
    [Serializable()]
    public class PhoneNumberObj: INotifyPropertyChanged
    {
        string phoneAreaCode;
        public string PhoneAreaCode
        {
            get { return phoneAreaCode; }
            set
            {
                // The comparison is ordinal, so a change in letter case raises the event. Going
                // from null to "" also raises it, because the two are not equal.
                if (string.Equals(phoneAreaCode, value, StringComparison.Ordinal))
                {
                    return;
                }
                else
                {
                    phoneAreaCode = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(PhoneAreaCode)));
                }
            }
        }
        string phoneNumber;
        public string PhoneNumber
        {
            get { return phoneNumber; }
            set
            {
                if (string.Equals(phoneNumber, value, StringComparison.Ordinal))
                {
                    return;
                }
                else
                {
                    phoneNumber = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(PhoneNumber)));
                }
            }
        }
        int phoneTypeId;
        public int PhoneTypeId
        {
            get { return phoneTypeId; }
            set
            {
                // An equal id returns early, so assigning the same number again raises no event.
                if (phoneTypeId == value)
                {
                    return;
                }
                else
                {
                    phoneTypeId = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(PhoneTypeId)));
                }
            }
        }

        string phoneExtension;
        public string PhoneExtension
        {
            get { return phoneExtension; }
            set {
                if (string.Equals(phoneExtension, value, StringComparison.Ordinal))
                {
                    return;
                }
                else
                {
                    phoneExtension = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(PhoneExtension)));
                }
            }
        }

        /// <summary>
        /// Returns an empty string whenever PhoneAreaCode is null or empty, even if PhoneNumber is
        /// set. For example, area "212", number "5551234", extension "9" and type 3 give
        /// "(212)5551234 ext. 9 (Work)".
        /// </summary>
        public string FormattedComplete()
        {

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            if (PhoneAreaCode != null && PhoneAreaCode != "")
            {
                // A null PhoneNumber adds nothing after the closing parenthesis, because string
                // concatenation treats null as empty.
                sb.Append("(" + this.PhoneAreaCode + ")" + this.PhoneNumber);

                if (PhoneExtension != null && PhoneExtension != "")
                {
                    sb.Append(" ext. ");
                    sb.Append(this.PhoneExtension);
                }

                // The ids are distinct, so at most one label is appended. Ids outside 1 to 5 add
                // no label.
                if (PhoneTypeId == 1)
                {
                    sb.Append(" (Preferred)");
                }
                if (PhoneTypeId == 2)
                {
                    sb.Append(" (Home)");
                }
                if (PhoneTypeId == 3)
                {
                    sb.Append(" (Work)");
                }
                if (PhoneTypeId == 4)
                {
                    sb.Append(" (Cell)");
                }
                if (PhoneTypeId == 5)
                {
                    sb.Append(" (Other)");
                }
            }

            return sb.ToString();
        }

        bool textable;
        public bool Textable
        {
            get { return textable; }
            set {
                // Follows the same pattern: setting the current value again raises no event.
                if (textable == value)
                {
                    return;
                }
                else
                {
                    textable = value;
                    OnPropertyChanged(new PropertyChangedEventArgs(nameof(Textable)));
                }
            }
        }


        /// <summary>
        /// Subscribers are left out of serialized state, so a deserialized object has no handlers
        /// until they subscribe again.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        [global::System.Diagnostics.DebuggerNonUserCode, global::System.CodeDom.Compiler.GeneratedCode("PropertyChanged.Fody", "3.2.7.0")]
        protected void OnPropertyChanged(global::System.ComponentModel.PropertyChangedEventArgs eventArgs)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, eventArgs);
            }
        }
    }
}
