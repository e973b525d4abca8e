/*
 * Starts the Xamarin.Forms app by loading its XAML, creating an empty shared string list, and
 * showing MainPage inside a navigation bar; the lifecycle overrides are empty.
 */
using System.Collections.Generic;
using Xamarin.Essentials;

using Xamarin.Forms;

namespace IxnoDex
{
    public partial class App : Application
    {
        /// <summary>
        /// Static, so every page shares one list; each new App replaces it.
        /// </summary>
        public static IList<string> RandomNumbers { get; set; }

        public App()
        {
            InitializeComponent();

            // Assigned before MainPage is built, so the page's constructor already sees a non-null
            // list.
            RandomNumbers = new List<string>();
            MainPage = new NavigationPage(new MainPage())
            {
                BarBackgroundColor = Color.FromHex("#FFFFFF"),
                BarTextColor = Color.FromHex("#ba131a")
            };
        }

        protected override void OnStart()
        {

        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
