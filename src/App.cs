/*
 * Starts the app with a Login page at the root of a navigation stack.
 */
using Xamarin.Forms;

namespace CustomRenderer
{
    public class App : Application
    {
        public App()
        {
            MainPage = new NavigationPage(new Login());
        }
    }
}
