// Stand-in for the phone's screen and touch: describes the page on screen as text (its named
// labels, entries, buttons, images, list rows and map, the toolbar and the menu) and carries out
// typed commands in place of touch. Call it on the phone's main loop.
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace Host
{
    public class Screen
    {
        public const string Help = "commands: type NAME TEXT | tap NAME-or-TOOLBAR-TEXT | pick ROW | menu TITLE | back | show | wait SECONDS | quit";

        private readonly Application _app;

        public Screen(Application app)
        {
            _app = app;
            // As renderers do, mark each page and view shown as on the platform, so that alerts
            // asked for before a page came on screen are shown once it does.
            Render(app.MainPage);
            app.DescendantAdded += (sender, e) => Render(e.Element);
            app.ModalPushed += (sender, e) => Render(e.Modal);
        }

        private static void Render(Element element)
        {
            foreach (var visual in new[] { element }.Concat(element.Descendants()).OfType<VisualElement>())
                visual.IsPlatformEnabled = true;
        }

        // The page a person sees: the top modal page, through navigation and master-detail pages.
        public Page Visible
        {
            get
            {
                var page = _app.MainPage.Navigation.ModalStack.LastOrDefault() ?? _app.MainPage;
                while (true)
                {
                    if (page is NavigationPage navigation) page = navigation.CurrentPage;
                    else if (page is MasterDetailPage masterDetail) page = masterDetail.Detail;
                    else return page;
                }
            }
        }

        public MasterDetailPage Menu => (_app.MainPage.Navigation.ModalStack.LastOrDefault() ?? _app.MainPage) as MasterDetailPage;

        private ListView MenuList => Menu == null ? null : ((Page)Menu.Master).LogicalChildrenOf().OfType<ListView>().First();

        // The elements that the page's XAML names, in the order it declares them.
        public static IEnumerable<KeyValuePair<string, Element>> Named(Page page) =>
            page.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .Where(f => f.GetCustomAttribute<GeneratedCodeAttribute>() != null && typeof(Element).IsAssignableFrom(f.FieldType))
                .Select(f => new KeyValuePair<string, Element>(f.Name, (Element)f.GetValue(page)));

        /// <summary>
        /// Only fields the XAML compiler generated for x:Name count, so elements without a name can
        /// be neither found nor described, unlike on a real screen.
        /// </summary>
        public T Find<T>(string name) where T : Element =>
            Named(Visible).Where(n => n.Key == name).Select(n => n.Value).OfType<T>().FirstOrDefault();

        public string Describe()
        {
            var page = Visible;
            var text = new StringBuilder($"== {page.GetType().Name} {page.Title}\n");
            if (MenuList != null)
                text.Append("menu: " + string.Join(" | ", Rows(MenuList)) + "\n");
            if (page.ToolbarItems.Count > 0)
                text.Append("toolbar: " + string.Join(" | ", page.ToolbarItems.Select(t => t.Text)) + "\n");
            foreach (var named in Named(page))
            {
                switch (named.Value)
                {
                    case ListView list:
                        text.Append($"{named.Key}:\n");
                        var row = 0;
                        foreach (var cell in Rows(list)) text.Append($"  {++row}. {cell}\n");
                        break;
                    case Map map:
                        var region = map.VisibleRegion;
                        text.Append($"{named.Key}: region {(region == null ? "none" : $"{region.Center.Latitude:0.#####},{region.Center.Longitude:0.#####} radius {region.Radius.Meters / 1000:0.###} km")}\n");
                        foreach (var pin in map.Pins)
                            text.Append($"  pin {pin.Label} at {pin.Position.Latitude:0.#####},{pin.Position.Longitude:0.#####} icon {pin.Icon?.BundleName} rotated {pin.Rotation}\n");
                        break;
                    default:
                        var value = Text(named.Value);
                        if (value != null) text.Append($"{named.Key}: {value}\n");
                        break;
                }
            }
            return text.ToString();
        }

        // Carries out one command; returns what to print, or null when there is nothing to say.
        public string Do(string command)
        {
            // Split into at most three words, so type keeps the spaces in its text; tap, pick and
            // menu take everything after the verb.
            var words = command.Trim().Split(new[] { ' ' }, 3);
            var argument = words.Length > 1 ? command.Trim().Substring(words[0].Length).Trim() : "";
            switch (words[0])
            {
                case "type":
                    var entry = Find<Entry>(words.Length > 1 ? words[1] : "");
                    if (entry == null) return "no such entry";
                    entry.Text = words.Length > 2 ? words[2] : "";
                    return null;
                case "tap":
                    var element = Find<Element>(argument);
                    // Tapping a map presses its my-location button here, not a point on the map.
                    if (element is Button button) ((IButtonController)button).SendClicked();
                    else if (element is Map map) map.SendMyLocationButtonClicked();
                    else if (Visible.ToolbarItems.FirstOrDefault(t => t.Text == argument) is ToolbarItem item) ((IMenuItemController)item).Activate();
                    else return "nothing to tap by that name";
                    return null;
                case "pick":
                    // pick always uses the first named list on the page and counts rows from 1.
                    var list = Named(Visible).Select(n => n.Value).OfType<ListView>().FirstOrDefault();
                    var items = list?.ItemsSource?.Cast<object>().ToList();
                    if (items == null || !int.TryParse(argument, out var index) || index < 1 || index > items.Count) return "no such row";
                    list.SelectedItem = items[index - 1];
                    return null;
                case "menu":
                    var menuList = MenuList;
                    // A menu choice is the first row whose text starts with the argument, ignoring
                    // case.
                    var choice = menuList?.ItemsSource?.Cast<object>().FirstOrDefault(i => Text(i, menuList).StartsWith(argument, StringComparison.OrdinalIgnoreCase));
                    if (choice == null) return "no such menu item";
                    menuList.SelectedItem = choice;
                    return null;
                case "back":
                    var navigation = Visible.Navigation;
                    // The pop is started but not awaited, so the command returns before the page
                    // has gone.
                    if (navigation.NavigationStack.Count > 1) navigation.PopAsync();
                    else if (navigation.ModalStack.Count > 0) navigation.PopModalAsync();
                    else return "nothing to go back to";
                    return null;
                case "show":
                    return null;
                default:
                    return Help;
            }
        }

        private static IEnumerable<string> Rows(ListView list) =>
            (list.ItemsSource ?? new object[0]).Cast<object>().Select(item => Text(item, list));

        private static string Text(object item, ListView list)
        {
            if (list.ItemTemplate == null) return item.ToString();
            // Each description builds a new cell from the template and binds it, so it shows the
            // template's bindings, not cells a renderer kept.
            var cell = (Cell)list.ItemTemplate.CreateContent();
            cell.BindingContext = item;
            return cell switch
            {
                ImageCell image => $"{image.Text} ({Text(image.ImageSource)})",
                TextCell textCell => string.Join(" | ", new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t))),
                ViewCell view => string.Join(" | ", view.View.Descendants().Select(Text).Where(t => !string.IsNullOrEmpty(t))),
                _ => item.ToString()
            };
        }

        private static string Text(object element) => element switch
        {
            Label label => label.Text,
            Entry entry => $"[{entry.Text}]",
            Button button => $"(button) {button.Text}",
            Image image => Text(image.Source),
            FileImageSource file => file.File,
            ImageSource _ => "(picture)",
            _ => null
        };
    }

    public static class ElementTree
    {
        public static IEnumerable<Element> LogicalChildrenOf(this Element element) =>
            ((IElementController)element).LogicalChildren;

        public static IEnumerable<Element> Descendants(this Element element) =>
            element.LogicalChildrenOf().SelectMany(child => new[] { child }.Concat(child.Descendants()));
    }
}
