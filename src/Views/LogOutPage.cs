/*
 * Reads the saved comma-separated user record when the page is built, then writes it back with a
 * tenth field set to "2" and applies the stored bar colours. It shows a loading dialog for five
 * seconds and then opens LoginPageTwo modally inside a NavigationPage. The image passed on comes
 * from the first field, a Base64 string decoded through the Image property.
 */
using Acr.UserDialogs;
using System;
using System.Threading.Tasks;
using DorviVel.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DorviVel.Views
{
    public partial class LogOutPage : ContentPage
    {
          string imageBase64;
         ImageSource image;

        public LogOutPage()
        {
            InitializeComponent();
            // Runs without being awaited, so the constructor returns before the file is read.
            NavigateToLoginPage();
        }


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

        ImageSource Image
        {
            get
            {
                if (image == null)
                {
                    // Built on first read and kept in image afterwards; the Base64 text is decoded
                    // when the stream factory runs.
                    image = ImageSource.FromStream(() => new System.IO.MemoryStream(System.Convert.FromBase64String(ImageBase64)));
                }
                return image;
            }

        }

        async void NavigateToLoginPage()
        {

            
            string mobileBgColor = "";
            string mobileFontColor = "";
            string mobileBtnColor = "";
            string mobileLnkColor = "";
            string mobileBarBackgroundColor = "";
            string mobileBarTextcolor = "";
            string vUserName = "";
            string imgStr = "";
            string pwd = "";

            MonitorFiles files = new MonitorFiles();
            string strVar = await files.LoadFile();

            // Expects at least nine fields in the order read below; with fewer, indexing throws
            // IndexOutOfRangeException.
            string[] arrUserDetail = strVar.Split(',');

            imgStr = arrUserDetail[0];
            vUserName = arrUserDetail[1];
            pwd = arrUserDetail[2];
            mobileBgColor = arrUserDetail[3];
            mobileFontColor = arrUserDetail[4];
            mobileBtnColor = arrUserDetail[5];
            mobileLnkColor = arrUserDetail[6];
            mobileBarBackgroundColor = arrUserDetail[7];
            mobileBarTextcolor = arrUserDetail[8];

            string firstLogAgain = "2";

            MobileColorStyles.BarBackgroundColor = mobileBarBackgroundColor;
            MobileColorStyles.BarTextColor = mobileBarTextcolor;

            // Sets the backing field directly, so no property-change notifications are raised;
            // Image reads it when passed to LoginPageTwo.
            imageBase64 = imgStr;

            UserDialogs.Instance.ShowLoading("please wait...");

            // Rebuilds the record with firstLogAgain appended, so nine fields such as
            // "img,name,pw,..." become ten ending in ",2".
            string stringappend = imgStr + "," + vUserName + "," + pwd + "," + mobileBgColor + "," + mobileFontColor + "," +
                   mobileBtnColor + "," + mobileLnkColor + "," + mobileBarBackgroundColor + "," + mobileBarTextcolor + "," + firstLogAgain;

            LoginPageTwo.stringImage = imgStr;
            await files.CreateFile(stringappend);

            await Task.Delay(5000);



            UserDialogs.Instance.HideLoading();

            // Color.FromHex parses the stored bar colour strings taken from fields 7 and 8.
            await Navigation.PushModalAsync(new NavigationPage(new LoginPageTwo(Image, vUserName, mobileBgColor, mobileFontColor,
              mobileBtnColor, mobileLnkColor, mobileBarBackgroundColor, mobileBarTextcolor))
            { BarBackgroundColor = Color.FromHex(mobileBarBackgroundColor), BarTextColor = Color.FromHex(mobileBarTextcolor) });

        }
    }
}
