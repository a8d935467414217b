// Stand-in for Telerik's BorderStyle (Telerik.XamarinForms.Input, not available here): the look
// of a RadEntry's border.
using Xamarin.Forms;

namespace Telerik.XamarinForms.Input
{
    public class BorderStyle
    {
        public Color BorderColor { get; set; } = Color.Default;

        public Thickness BorderThickness { get; set; }

        public double CornerRadius { get; set; }
    }
}
