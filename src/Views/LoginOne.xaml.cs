/*
 * Runs the first login step: GetLogo reads the email, checks for input and a connection, fetches
 * that account's mobile settings JSON off the main thread and deserializes it. A logo of "401"
 * stops there. Otherwise the base64 logo and six named colors are pulled out and saved to a file
 * as one comma-joined record. They are also set on static members of MobileColorStyles and
 * LoginPageTwo, then passed to a modal LoginPageTwo inside a NavigationPage. The Image property
 * decodes the logo lazily from imageBase64, so CallServiceOne must set that field before Image is
 * first read.
 */
using System;
using Xamarin.Forms;
using DorviVel.AuthApi;
using DorviVel.Helpers;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Acr.UserDialogs;
using System.IO;

namespace DorviVel.Views
{
    public partial class LoginOne : ContentPage
    {
        string imageBase64;
        private ImageSource image;

        public LoginOne()
        {
            InitializeComponent();
        }

        public string ImageBase64
        {
            get { return imageBase64; }
            set
            {
                imageBase64 = value;
                // Image is raised as well because its value is built from ImageBase64.
                OnPropertyChanged("ImageBase64");
                OnPropertyChanged("Image");
            }
        }

        public void GetLogo(object sender, EventArgs e)
        {
            CallServiceOne();
        }

        public async Task<string> GetDataSettings(string vUserValue)
        {
            // The request runs off the main thread, so the page and its loading dialog stay live.
            var settingsResults = await Task.Run(() => MonitorServices.GetMobileSettings(vUserValue));
            // Makes the rest of this method run as a continuation posted back to the caller's
            // context.
            await Task.Yield();
            return settingsResults;
        }

        //get my settings
        async void CallServiceOne()
        {
            string vEmailValue = txtEmail.Text;

            // An empty or null email shows a toast and makes no network call.
            if (string.IsNullOrEmpty(vEmailValue))
            {
                MessageHelperToast.MessageToast("please enter your email");
            }
            else
            {
                // Connectivity is checked before the loading dialog appears, so an offline attempt
                // never shows it.
                if (NetworkMonitor.IsConnected())
                {
                    try
                    {
                        //Settings Services
                        UserDialogs.Instance.ShowLoading("please wait...");
                        var settingsJson = await GetDataSettings(vEmailValue);
                        MobileAppSettings settingsResponse = JsonConvert.DeserializeObject<MobileAppSettings>(settingsJson);
                        UserDialogs.Instance.HideLoading();

                        // The service marks a rejected account by putting "401" in the logo field
                        // rather than sending a logo.
                        if(settingsResponse.logo=="401")
                        {
                            MessageHelperToast.MessageToast("Invalid user account!");                           
                            return;
                        }

                        // Drops everything up to the first comma, such as a data URI prefix:
                        // "data:image/png;base64,AAAA" becomes "AAAA". With no comma, IndexOf
                        // gives -1, so the start is 0 and the whole string is kept.
                        var cleanBase64String = settingsResponse.logo.Substring(settingsResponse.logo.IndexOf(',') + 1);
                        imageBase64 = cleanBase64String;
                        var data = settingsResponse.setttings;
                        string mobileBgColor = "";
                        string mobileFontColor = "";
                        string mobileBtnColor = "";
                        string mobileLnkColor = "";
                        string mobileBarBackgroundColor = "";
                        string mobileBarTextcolor = "";

                        // Recognized names fill their own color. Any other name resets all six to
                        // fixed fallback values, including colors read earlier in the list. A
                        // color whose name never appears stays empty.
                        foreach (var item in data)
                        {
                            switch (item.name)
                            {
                                case "BackgroundColor":
                                    mobileBgColor = item.value;
                                    break;
                                case "FontColor":
                                    mobileFontColor = item.value;
                                    break;
                                case "ButtonColor":
                                    mobileBtnColor = item.value;
                                    break;
                                case "LinkColor":
                                    mobileLnkColor = item.value;
                                    break;
                                case "BarBackgroundColor":
                                    mobileBarBackgroundColor = item.value;
                                    break;
                                case "BarTextColor":
                                    mobileBarTextcolor = item.value;
                                    break;
                                default:
                                    mobileBgColor = "#ffffff";
                                    mobileFontColor = "#ffffff";
                                    mobileBtnColor = "#8BA643";
                                    mobileLnkColor = "#00004C";
                                    mobileBarBackgroundColor = "#3d3d3d";
                                    mobileBarTextcolor = "#000000";
                                    break;
                            }
                        }

                        string start = "1";
                        string savedUsername = vEmailValue;
                        string currentPass = "";
                        // Bar colors go into static members, so they are readable outside this
                        // page.
                        MobileColorStyles.BarBackgroundColor = mobileBarBackgroundColor;
                        MobileColorStyles.BarTextColor = mobileBarTextcolor;

                        // Ten fields are joined with commas in a fixed order, so each value sits
                        // at a known position. The cleaned base64 holds no commas, so it cannot
                        // shift the others.
                        string appendToFile = cleanBase64String + "," + savedUsername + "," + currentPass + "," + mobileBgColor + "," + mobileFontColor + "," + mobileBtnColor + "," + mobileLnkColor + "," + mobileBarBackgroundColor + "," + mobileBarTextcolor + "," + start;
                        // This static is set before LoginPageTwo is constructed.
                        LoginPageTwo.stringImage = cleanBase64String;

                        //SAVE SETTINGS
                        MonitorFiles FileHandling = new MonitorFiles();
                        await FileHandling.CreateFile(appendToFile);

                        //load second page
                        await Navigation.PushModalAsync(new NavigationPage(new LoginPageTwo(Image, vEmailValue, mobileBgColor, mobileFontColor, mobileBtnColor, mobileLnkColor, mobileBarBackgroundColor, mobileBarTextcolor))
                        {
                            BarBackgroundColor = Color.FromHex(mobileBarBackgroundColor),
                            BarTextColor = Color.FromHex(mobileBarTextcolor)
                        });
                    }
                    catch (Exception)
                    {
                        // This handler catches every failure in the try block, such as bad JSON, a
                        // null response or logo, an invalid hex color, a file error or a
                        // navigation error. Each one gets this toast and the loading dialog is
                        // hidden.
                        MessageHelperToast.MessageToast("account settings for this user is not set");
                        UserDialogs.Instance.HideLoading();
                    }
                }
                else
                {
                    MessageHelperToast.MessageToast("No data connection");
                }
            }
        }

        private ImageSource Image
        {
            get
            {
                // The ImageSource is created once and reused. Its stream factory decodes
                // ImageBase64 each time the stream is opened, not when the property is read.
                if (image == null)
                {
                    image = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(ImageBase64)));
                }

                return image;
            }
        }
    }
}
