/*
 * Handles the second login step. The page shows the logo and email carried over from the previous
 * step, takes the password, and applies colors passed in as hex strings. On a successful asset
 * fetch it saves the credentials, colors and a login stage to a file through MonitorFiles and
 * opens MainPage modally.
 */
using Acr.UserDialogs;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DorviVel.CommonServices;
using DorviVel.Helpers;
using DorviVel.Model;
using Xamarin.Forms;

namespace DorviVel.Views
{
    /// <summary>
    /// Login page
    /// Next page
    /// </summary>
    public partial class LoginPageTwo : ContentPage
    {
        readonly ImageSource _mobileImage;
        readonly string _mobileEmail;
        readonly string _mobileBgColor;
        readonly string _mobileFontColor;
        readonly string _mobileBtnColor;
        readonly string _mobileLinkButtonColor;
        readonly string _mobileBarBackgroundColor;
        readonly string _mobileBarTextColor;
        /// <summary>
        /// Static and never set here, so whatever value it holds at login is written as the first
        /// field of the saved file; null becomes an empty field.
        /// </summary>
        public static string stringImage;



        public LoginPageTwo(ImageSource imageByte, string email, string mBgColor, string mFontColor,
            string mBtnColor, string mLinkButton, string mBarBackgroundColor, string mBarTextColor)
        {
            InitializeComponent();
            this._mobileEmail = email;
            this._mobileImage = imageByte;
            this._mobileBgColor = mBgColor;
            this._mobileFontColor = mFontColor;
            this._mobileBtnColor = mBtnColor;
            this._mobileLinkButtonColor = mLinkButton;
            this._mobileBarBackgroundColor = mBarBackgroundColor;
            this._mobileBarTextColor = mBarTextColor;

            txtImageLogo.Source = _mobileImage;
            txtEmailEntry.Text = _mobileEmail;
            // Each hex string is parsed by Color.FromHex; the bar colors are not applied here but
            // stored on the static MobileColorStyles.
            BackgroundColor = Color.FromHex(_mobileBgColor);
            btnLogin.TextColor = Color.FromHex(_mobileFontColor);
            btnLogin.BackgroundColor = Color.FromHex(_mobileBtnColor);
            LblForgotPassword.TextColor = Color.FromHex(_mobileLinkButtonColor);
            this.UiSettings(_mobileBgColor);
            MobileColorStyles.BarBackgroundColor = _mobileBarBackgroundColor;
            MobileColorStyles.BarTextColor = _mobileBarTextColor;

        }

        /// <summary>
        /// UI customize
        /// </summary>
        /// <param name="vParentColor"></param>
        public void UiSettings(string vParentColor)
        {
            string sHeadColor = "#000E14";
            // Exact, case-sensitive string comparison; only this one background value switches the
            // entries to the alternate colors.
            if (vParentColor == sHeadColor)
            {
                txtEmailEntry.BackgroundColor = Color.FromHex("#0a3f59");
                txtPasswordEntry.BackgroundColor = Color.FromHex("#0a3f59");
                txtEmailEntry.PlaceholderColor = Color.FromHex("#444759");
                txtPasswordEntry.TextColor = Color.FromHex("#ffffff");
                txtEmailEntry.TextColor = Color.FromHex("#ffffff");
                txtPasswordEntry.PlaceholderColor = Color.FromHex("#444759");
 
            }
        }
       
        void OnLoginMap(object sender, EventArgs e)
        {
            LoginToAssets();
        }

        /// <summary>
        /// validate user, login
        /// </summary>
        private async void LoginToAssets()
        {
            // The email comes from the constructor argument, not from the entry, so edits made in
            // the email box are ignored.
            string LoginEmail = _mobileEmail;
            string LoginPassword = txtPasswordEntry.Text;

            if (string.IsNullOrEmpty(LoginEmail) || string.IsNullOrEmpty(LoginPassword))
            {
                MessageHelperToast.MessageToast("User Name or Password missing");
                return;
            }

            if (!NetworkMonitor.IsConnected())
            {
                MessageHelperToast.MessageToast("No Internet connection!");
                return;
            }

            UserDialogs.Instance.ShowLoading("please wait...");
            // The fetch runs on a worker thread, and a null result counts as a failed login; the
            // following one-second delay keeps the loading dialog up before it is hidden.
            List<Asset> cAssets = await Task.Run(() => AssetServices.GetAssets(LoginEmail, LoginPassword));
            await Task.Delay(1000);
            UserDialogs.Instance.HideLoading();
            if (cAssets != null)
            {
                MonitorFiles vCreateFile = new MonitorFiles();
                string loginStage = "3";
                string sPassEmail = LoginEmail + "," + LoginPassword;
                // Stored as password then email, for example "p,a@b" gives ["p", "a@b"]; a comma
                // inside either value splits into extra elements and shifts the positions.
                AssetServices.vPassUser = (LoginPassword + "," + LoginEmail).Split(',');
                // Ten comma-joined fields in fixed order: image, email, password, six colors, then
                // login stage "3"; splitting the file on commas relies on this order and on no
                // value containing a comma.
                string vFileContents = stringImage + "," + sPassEmail + "," + _mobileBgColor + "," + _mobileFontColor + "," + _mobileBtnColor
                    + "," + _mobileLinkButtonColor + "," + _mobileBarBackgroundColor + "," + _mobileBarTextColor + "," + loginStage;
                await vCreateFile.CreateFile(vFileContents);


                // MainPage opens only after the file write completes.
                await Navigation.PushModalAsync(new MainPage());
            }
            else
            {
                MessageHelperToast.MessageToast("Invalid  login details!");
                UserDialogs.Instance.HideLoading();
            }
        }
    }
}
