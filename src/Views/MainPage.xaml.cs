/*
 * Hosts the app's master-detail shell. Selecting an entry in the master list builds a new page of
 * that entry's type and shows it as the detail inside a styled navigation bar, then clears the
 * selection and closes the drawer.
 */
using System;
using DorviVel.Helpers;
using Xamarin.Forms;

namespace DorviVel.Views
{
    public partial class MainPage : MasterDetailPage
    {
        public MainPage()
        {
            InitializeComponent();
            masterPage.ListView.ItemSelected += OnItemSelected;
            //change the Windows Master Page Icon here
            if (Device.OS == TargetPlatform.Windows)
            {
                Master.Icon = "swap.png";
            }
            NavMain.BarBackgroundColor = Color.FromHex(MobileColorStyles.BarBackgroundColor);
            NavMain.BarTextColor =Color.FromHex(MobileColorStyles.BarTextColor);
        }

        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (!(e.SelectedItem is MasterPageItem item)) return;
            // Activator needs a public parameterless constructor on the target type, which is why
            // MapPage has one.
            var page = (Page)Activator.CreateInstance(item.TargetType);
            Detail =
                new NavigationPage(page)
                {
                    BarBackgroundColor = Color.FromHex(MobileColorStyles.BarBackgroundColor),
                    BarTextColor = Color.FromHex(MobileColorStyles.BarTextColor)
                };
            // Clearing the selection lets the same entry be tapped again, because ItemSelected
            // fires only when the selection changes.
            masterPage.ListView.SelectedItem = null;
            IsPresented = false;
        }
    }
}
