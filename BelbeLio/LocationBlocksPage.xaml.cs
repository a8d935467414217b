/*
 * A Xamarin.Forms content page whose layout is defined in its XAML counterpart.
 */
using System.CodeDom.Compiler;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BelbeLio
{
	public partial class LocationBlocksPage : global::Xamarin.Forms.ContentPage
	{	
		public LocationBlocksPage ()
		{
			// Builds the controls from the XAML, so it must run before any named element is used.
			InitializeComponent ();
		}
	}
}
