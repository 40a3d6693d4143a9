using System;
using Xamarin.Forms;
using System.IO;
using DorviVel.Helpers;
using System.Threading.Tasks;
using Acr.UserDialogs;
using DorviVel.CommonServices;

namespace DorviVel.Views
{
    public partial class WelcomePage : ContentPage
    {
        #region Constructors
        private string imageBase64 = null;
        private Xamarin.Forms.ImageSource image = null;
        public WelcomePage()
        {
            InitializeComponent();

            //check if there is an active Internet Connection
            if (NetworkMonitor.IsConnected())
            {
                // PageSwitch is not awaited, so the constructor returns before the settings file
                // is read and any page is pushed.
                PageSwitch();               
            }
            else
            {
                // Without a connection, no page is pushed and the welcome page stays open.
                MessageHelperToast.MessageToast("Error in data Connection!");
            }
        }
        #endregion

        #region Methods
        
        //Private Task HidePage() for Hide Page after Show Loading
        private async Task HidePage()
        {
            UserDialogs.Instance.ShowLoading("please wait...");
            await Task.Delay(4000);
            UserDialogs.Instance.HideLoading();
        }
        #endregion
 
        #region Public Properties

        //Base64 data of the logo image
        public string ImageBase64
        {
            get { return imageBase64; }
            set
            {
                imageBase64 = value;
                OnPropertyChanged("ImageBase64");
                OnPropertyChanged("Image");
            }
        }
        //Private ImageSource built from ImageBase64
        private ImageSource Image
        {
            // The source is built once and cached in image. Later changes to ImageBase64 raise
            // "Image" but still return the first source. The Base64 decoding runs each time the
            // stream is opened, so bad data fails then, not here.
            get
            {
                // defer the instantiation until the image is first requested
                return image = image ?? ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(ImageBase64)));
            }
        }
        #endregion
        
        #region PageSwitch for MainPage
        //Reads the saved settings file and opens the page for the stored login stage
        private async void PageSwitch()
        {
            // Any exception, including one from a settings file with fewer than ten fields, is
            // caught below and toasted, and the welcome page stays open.
            try
            {
                var files = new MonitorFiles();
                if (await files.CheckFile())
                {

                    //Read Data
                    string profile = await files.LoadFile();                     
                    string[] profileFields = profile.Split(',');
                    // The file is one comma-separated line. Field 9 holds the login stage "1", "2"
                    // or "3"; any other value opens no page.
                    if (profileFields[9] == "3")
                    {
                        // Fields 1 and 2 come from a comma split, so they contain no commas, and
                        // this always gives exactly two elements, e.g. "u","p" -> "u,p" ->
                        // ["u","p"].
                        AssetServices.vPassUser = (profileFields[1] + "," + profileFields[2]).Split(',');
                        // Fields 7 and 8 are colour strings that are later parsed with
                        // Color.FromHex.
                        MobileColorStyles.BarBackgroundColor = profileFields[7];
                        MobileColorStyles.BarTextColor = profileFields[8];

                        //if account active have no cars, assets or devices avoid enter next page and remain in the same page
                        if (AssetServices.GetAssets(profileFields[1], profileFields[2]).Count == 0)
                        {
                            // The method returns before navigating, so an account without assets
                            // stays on the welcome page.
                            MessageHelperToast.MessageToast("account has no assets configured");
                            return;

                        }
                        await this.Navigation.PushModalAsync(new MainPage());
                    }
                    else if (profileFields[9] == "2")
                    {
                        LoginPageTwo.stringImage = profileFields[0];
                        // This sets the field directly, so no change notification is raised. Image
                        // picks up this value only if it has not been read before.
                        this.imageBase64 = profileFields[0];
                        MobileColorStyles.BarBackgroundColor = profileFields[7];
                        MobileColorStyles.BarTextColor = profileFields[8];                        
                        // The loading dialog covers the push and is hidden once the modal push
                        // completes. Field 2 is not passed on.
                        UserDialogs.Instance.ShowLoading("please wait...");
                        await this.Navigation.PushModalAsync(new NavigationPage(new LoginPageTwo(Image, profileFields[1], profileFields[3], profileFields[4], profileFields[5], profileFields[6], profileFields[7], profileFields[8]))
                        {
                            BarBackgroundColor = Color.FromHex(profileFields[7]),
                            BarTextColor = Color.FromHex(profileFields[8])
                        });
                        UserDialogs.Instance.HideLoading();
                    }

                    else if (profileFields[9] == "1")
                    {
                        await Navigation.PushModalAsync(new NavigationPage(new LoginOne())
                        {
                            BarBackgroundColor = Color.FromHex("#E8E8E8"),
                            BarTextColor = Color.Black
                        });
                    }
                }
                else
                {
                    // A missing settings file opens the same first login screen as stage "1".
                    await this.Navigation.PushModalAsync(new NavigationPage(new LoginOne())
                    {
                        BarBackgroundColor = Color.FromHex("#E8E8E8"),
                        BarTextColor = Color.Black
                    });
                }

            }
            catch (Exception ex)
            {
                MessageHelperToast.MessageToast(ex.Message);
            }
        }
        #endregion
    }
}
