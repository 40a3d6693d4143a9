/*
 * Shows a short toast with the given text through Acr.UserDialogs' shared instance.
 */
using Acr.UserDialogs;

namespace DorviVel.Helpers
{
    public static class MessageHelperToast
    {
        public static void MessageToast(string message)
        {
            UserDialogs.Instance.Toast(message);
        }
    }
}
