// Stand-in for the Acr.UserDialogs package, which NuGet does not serve here: the phone's
// loading dialog and toasts, printed to the console. Only the members the app calls.
using System;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        void ShowLoading(string title = null);
        void HideLoading();
        void Toast(string title);
    }

    public class UserDialogs : IUserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new UserDialogs();

        public void ShowLoading(string title = null) => Console.WriteLine($"[loading] {title}");

        public void HideLoading() => Console.WriteLine("[loading hidden]");

        public void Toast(string title) => Console.WriteLine($"[toast] {title}");
    }
}
