/*
 * Xamarin.Forms page whose content is built from its XAML, compiled ahead of time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CustomRenderer
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class PageWeb : ContentPage
	{
		public PageWeb ()
		{
			InitializeComponent ();
		}
	}
}
