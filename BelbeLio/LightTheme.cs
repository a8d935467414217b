/*
 * Builds a light colour theme as a resource dictionary. It first registers six named colours, then
 * registers styles that read those colours through DynamicResource lookups by key, so replacing a
 * colour entry at runtime recolours every control using these styles. Styles added without a key
 * are implicit and apply to every Button, Label, ListView or Switch in scope. Styles added with a
 * key apply only where a control names that key. The order of additions matters, because
 * LargeHeaderLabel reads HeaderLabel back from this dictionary.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Syncfusion.XForms.TextInputLayout;

namespace BelbeLio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class LightTheme : ResourceDictionary
    {
        public LightTheme()
        {
            // Components are scaled from the 0–255 range to the 0–1 range that Color takes, so
            // green 97 becomes about 0.38.
            var standardColor = new Color(1f / 255f, 97f / 255f, 181f / 255f, 1);
            var acceptColor = new Color(80f / 255f, 200f / 255f, 120f / 255f, 1);
            var cancelColor = new Color(255f / 255f, 0, 0, 1);
            var pageBackgroundColor = Color.White;
            var primaryTextColor = Color.Black;
            var buttonBackgroundColor = Color.White;

            // ResourceDictionary.Add throws on a duplicate key, so each colour name must be
            // registered only once.
            this.Add("StandardButtonColor", standardColor);
            this.Add("AcceptButtonColor", acceptColor);
            this.Add("CancelButtonColor", cancelColor);
            this.Add("PageBackgroundColor", pageBackgroundColor);
            this.Add("PrimaryTextColor", primaryTextColor);
            this.Add("ButtonBackgroundColor", buttonBackgroundColor);

            var btnStyle = new Style(typeof(Button));
            // BorderWidth is a double and Button.CornerRadius an int, so the literal types here
            // match the bindable properties.
            btnStyle.Setters.Add(new Setter { Property = Button.BorderWidthProperty, Value = 3d });
            btnStyle.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = 20 });
            // DynamicResource resolves the key when the style is applied and tracks later changes,
            // unlike a copied Color value.
            btnStyle.Setters.Add(new Setter { Property = Button.BackgroundColorProperty, Value = new DynamicResource("ButtonBackgroundColor") });
            btnStyle.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = new DynamicResource("PrimaryTextColor") });

            // Added without a key, this becomes the implicit style for every Button that has no
            // explicit Style.
            this.Add(btnStyle);

            //Entry
            var entStyle = new Style(typeof(SfTextInputLayout));
            // Both focused and unfocused colours use the same key, so the outline colour does not
            // change with focus.
            entStyle.Setters.Add(new Setter { Property = SfTextInputLayout.FocusedColorProperty, Value = new DynamicResource("StandardButtonColor") });
            entStyle.Setters.Add(new Setter { Property = SfTextInputLayout.UnfocusedColorProperty, Value = new DynamicResource("StandardButtonColor") });
            entStyle.Setters.Add(new Setter { Property = SfTextInputLayout.ContainerBackgroundColorProperty, Value = Color.Transparent });
            entStyle.Setters.Add(new Setter { Property = SfTextInputLayout.ContainerTypeProperty, Value = ContainerType.Outlined });


            this.Add("StandardEntry", entStyle);

            //Label

            var labStyle = new Style(typeof(Label));
            labStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("PrimaryTextColor") });

            // This implicit Label style supplies the default text colour. Labels that set a keyed
            // style such as HeaderLabel replace it and do not get this colour.
            this.Add(labStyle);

            var radEntStyle = new Style(typeof(Telerik.XamarinForms.Input.RadEntry));
            radEntStyle.Setters.Add(new Setter { Property = Telerik.XamarinForms.Input.RadEntry.BorderStyleProperty, Value = null });
            radEntStyle.Setters.Add(new Setter { Property = Telerik.XamarinForms.Input.RadEntry.TextColorProperty, Value = new DynamicResource("PrimaryTextColor") });

            this.Add("StandardRadEntry", radEntStyle);


            var tblvwStyle = new Style(typeof(Xamarin.Forms.ListView));
            tblvwStyle.Setters.Add(new Setter { Property = Xamarin.Forms.ListView.SeparatorColorProperty, Value = new DynamicResource("PrimaryTextColor") });
            tblvwStyle.Setters.Add(new Setter { Property = Xamarin.Forms.ListView.HasUnevenRowsProperty, Value = true });
            // The background setter uses the VisualElement property, which ListView inherits.
            tblvwStyle.Setters.Add(new Setter { Property = Xamarin.Forms.VisualElement.BackgroundColorProperty, Value = Color.Transparent });


            this.Add(tblvwStyle);

            var segStyle = new Style(typeof(Syncfusion.XForms.Buttons.SfSegmentedControl));
            // The selected text colour is fixed to white rather than looked up by key, so it does
            // not follow theme colour changes.
            segStyle.Setters.Add(new Setter { Property = Syncfusion.XForms.Buttons.SfSegmentedControl.SelectionTextColorProperty, Value = Color.White });
            segStyle.Setters.Add(new Setter { Property = Syncfusion.XForms.Buttons.SfSegmentedControl.BackgroundColorProperty, Value = new DynamicResource("ButtonBackgroundColor") });
            segStyle.Setters.Add(new Setter { Property = Syncfusion.XForms.Buttons.SfSegmentedControl.SegmentHeightProperty, Value = 30d });
            segStyle.Setters.Add(new Setter { Property = Syncfusion.XForms.Buttons.SfSegmentedControl.CornerRadiusProperty, Value = 15d });
            segStyle.Setters.Add(new Setter { Property = Xamarin.Forms.View.HorizontalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            segStyle.Setters.Add(new Setter { Property = Syncfusion.XForms.Buttons.SfSegmentedControl.BorderColorProperty, Value = new DynamicResource("StandardButtonColor") });

            this.Add("StandardSegmentedControl", segStyle);


            var hdrStyle = new Style(typeof(Label));
            hdrStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            hdrStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            hdrStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.CenterAndExpand });

            this.Add("HeaderLabel", hdrStyle);


            // BasedOn copies the bold, centred setters of HeaderLabel. The indexer throws if
            // HeaderLabel has not already been added above.
            var lgLabStyle = new Style(typeof(Label))
            {
                BasedOn = (Style)this["HeaderLabel"]
            };

            // GetNamedSize is evaluated once, here in the constructor, so the platform's large
            // size is fixed as a plain double.
            lgLabStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Large, typeof(Label)) });

            this.Add("LargeHeaderLabel", lgLabStyle);




            // Unlike LargeHeaderLabel, this style is not based on HeaderLabel, so its text is
            // neither bold nor centre-aligned.
            var smLabStyle = new Style(typeof(Label));
            smLabStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = Device.GetNamedSize(NamedSize.Small, typeof(Label)) });
            smLabStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.CenterAndExpand });

            this.Add("SmallHeaderLabel", smLabStyle);



            var pickLabStyle = new Style(typeof(Label));
            // Picker labels take the standard accent colour by key, where other labels use
            // PrimaryTextColor.
            pickLabStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("StandardButtonColor") });
            pickLabStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.StartAndExpand });
            pickLabStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });

            this.Add("PickerLabel", pickLabStyle);


            var switchStyle = new Style(typeof(Switch));
            switchStyle.Setters.Add(new Setter { Property = Switch.OnColorProperty, Value = new DynamicResource("StandardButtonColor") });
            switchStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.End });

            // This is the implicit style for every Switch. It right-aligns the control and uses
            // the accent colour for the on state.
            this.Add(switchStyle);
        }
    }
}
