/*
 * Builds the drawer menu of three entries, each pairing a title and icon with the page type that
 * MainPage instantiates when the entry is selected. The list is exposed through the ListView
 * property so MainPage can attach its selection handler.
 */
using System.Collections.Generic;
using DorviVel.Helpers;
using Xamarin.Forms;

namespace DorviVel.Views
{
    public partial class MasterPage
    {
        public ListView ListView => LstView;

        public MasterPage()
        {
            InitializeComponent();
            var masterPageItems = new List<MasterPageItem>();
            masterPageItems.Add(new MasterPageItem
            {
                Title = "ASSETS",
                IconSource = "assets.png",
                TargetType = typeof(AssetsViewPage)
            });
            // Opening this entry runs MapPage's parameterless constructor, which loads the first
            // asset itself.
            masterPageItems.Add(new MasterPageItem
            {
                Title = "MAP",
                IconSource = "map.png",
                TargetType = typeof(MapPage)
            });
            masterPageItems.Add(new MasterPageItem
            {
                Title = "LOG OUT",
                IconSource = "logout.png",
                TargetType = typeof(LogOutPage)
            });
            LstView.ItemsSource = masterPageItems;
        }
    }
}
