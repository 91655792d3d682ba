/*
 * Starts the app, its main page wrapped in a navigation page.
 */
using Xamarin.Forms;

namespace SudokuSolverMobile
{
    public class App : Application
    {
        public App()
        {
            MainPage = new NavigationPage(new MainPage());
        }
    }
}
