/*
 * Shows the signed-in user's tracked assets in a list and keeps that list current. On construction
 * the page starts a shared SignalR client with a reconnect timer and fetches the asset list once
 * through AssetServices. Each asset's units and time are converted for display before the page
 * subscribes to live messages. Each live message updates the list rows whose device id matches and
 * is forwarded as a MapAccess to OnMapAccessReceived listeners. A one-minute timer rewrites each
 * row's relative time text from the GPS times kept in ImeiGpsList.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using DorviVel.Model;
using DorviVel.CommonServices;
using DorviVel.Helpers;
using Acr.UserDialogs;
using DorviVel.SignalRServices;
using DorviVel.AuthApi;

namespace DorviVel.Views
{
    /// <summary>
    /// Assets page, with assets list
    /// </summary>
    public partial class AssetsViewPage : ContentPage
    {
        /// <summary>
        /// Static, so every instance of the page shares one connection and one OnMessageReceived
        /// event; the hub address is the server URL with /signalr appended.
        /// </summary>
        public static SignalRAssetClient SignalRAssetClient = new SignalRAssetClient(MonitorServices.ServerUrl + "/signalr");

       

        /// <summary>
        /// Bound to lstDataList; rows are only added by InitialAssetsLoad and are changed in place
        /// afterwards, on the main thread.
        /// </summary>
        ObservableCollection<Asset> _assetsListItems = new ObservableCollection<Asset>();

        /// <summary>
        /// Latest GPS time text per device id, read by the minute timer and updated by live
        /// messages.
        /// </summary>
        List<ImeiGpsTime> ImeiGpsList = new List<ImeiGpsTime>();

        // Delegate for signalR Location hub
        private delegate void Del(string str);

        // Delegate to use for messages to the map
        public delegate void MapAccessReceived(CommonServices.MapAccess mapAccess);

        // event to be fired when map access data is received
        public event MapAccessReceived OnMapAccessReceived;

        public AssetsViewPage()
        {
            InitializeComponent();

            Device.BeginInvokeOnMainThread(() =>
             {
                 OnHubConnection();
                 InitialAssetsLoad();
                 lstDataList.ItemsSource = _assetsListItems;

                 // With no rows present yet, a loading dialog is shown and the list and connection
                 // label are hidden; InitialAssetsLoad hides the dialog and LoadServerData shows
                 // both controls again.
                 if (_assetsListItems.Count == 0)
                 {
                     UserDialogs.Instance.ShowLoading("please wait...");
                     lstDataList.IsVisible = false;
                     TxtConnection.IsVisible = false;

                 }
                 else
                 {
                     lstDataList.IsVisible = true;
                     TxtConnection.IsVisible = true;
                     UserDialogs.Instance.HideLoading();

                 }
                 // A live message that arrives before its row exists matches nothing in
                 // _assetsListItems and is dropped.
                 OnCheckAssetsConnection();
                 MessageTimerCall();
             });



        }

        /// <summary>
        /// signalR connection
        /// </summary>
        public void OnHubConnection()
        {
            // Start is not awaited; only a faulted first attempt is reported, by toast.
            SignalRAssetClient.Start().ContinueWith(task =>
            {
                if (task.IsFaulted)
                {

                    MessageHelperToast.MessageToast("An error occurred when trying to connect to server");
                }
            });

            // Every 10 seconds Start is issued again while the client is neither connected nor
            // connecting; returning true keeps the timer running with no end, and each constructed
            // page adds another such timer.
            Device.StartTimer(TimeSpan.FromSeconds(10), () =>
            {
                if (!SignalRAssetClient.IsConnectedOrConnecting)
                {
                    SignalRAssetClient.Start();
                }
                return true;
            });
        }

        /// <summary>
        /// Loading server asset data
        /// </summary>
        /// <returns>List<AssetClient></returns>
        public List<Asset> LoadServerData()
        {
            // The stored credentials are passed as index 1 then index 0, matching GetAssets(email,
            // password) as LoginPageTwo calls it and the password,email order it stores in
            // AssetServices.vPassUser.
            string[] vCredential = AssetServices.GetUserPassword();
         
            List<Asset> vAssetList = AssetServices.GetAssets(vCredential[1], vCredential[0]);
         

           
                // Reveals the list and connection label that the constructor hid when the
                // collection was empty.
                lstDataList.IsVisible = true;
                TxtConnection.IsVisible = true;
         

            return vAssetList;
        }

        /// <summary>
        /// First time load of assets
        /// </summary>
        public void InitialAssetsLoad()
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // GetAssets returns synchronously inside this posted action, so the main thread
                // waits for the server reply.
                List<Asset> vAssetList = LoadServerData();
                foreach (var item in vAssetList)
                {
                    // Each server record becomes a new display Asset. The icon comes from ignition
                    // and speed, and speed and distances are converted through MonitorAssetsClass
                    // using the record's trimmed units. The GPS time, parsed as day/month/year
                    // 24-hour text, is turned into a relative message, while the raw text is kept
                    // in LastUpdate.
                    _assetsListItems.Add(new Asset
                    {
                        AssetImage = MonitorAssetsClass.GetImageIcon(item.bIsIgnitionOn, item.vVehicleSpeed),
                        driverName = item.driverName,
                        deviceName = item.deviceName,
                        LocationImage = "LocationIcon",
                        SpeedImage = "SpeedIcon",
                        vTextMessage = item.vTextMessage,
                        vVehicleSpeed = MonitorAssetsClass.ConvertSpeedToMilesPerHour(item.speedUnit.Trim(), item.vVehicleSpeed),
                        dGPSDateTime = CustomMessages.GetTimerMessage(DateTime.ParseExact(item.dGPSDateTime, "dd/MM/yyyy HH:mm:ss", null)),
                        vLongitude = item.vLongitude,
                        vLatitude = item.vLatitude,
                        nAltitude = MonitorAssetsClass.ConvertMetresToFeet(item.distanceUnit.Trim(), item.nAltitude),
                        vOdometer = MonitorAssetsClass.ConvertDistanceToMiles(item.distanceUnit.Trim(), item.vOdometer),
                        vEventName = item.vEventName,
                        LastUpdate = item.dGPSDateTime,
                        vHeading = item.vHeading,
                        vpkDeviceID = item.vpkDeviceID
                    });
                    // Overwritten for every record, so after the loop these hold the last record's
                    // values; UpdateCurrentAssets then applies that record's speed and distance
                    // units to every device.
                    this.uDeviceName = item.deviceName;
                    this.uDistanceUnit = item.distanceUnit.Trim();
                    this.uSpeedUnit = item.speedUnit.Trim();
                    this.uLastUpdated = item.dGPSDateTime;
                    this.uLastAssetUpdateTime = item.dGPSDateTime;


                    // Rebuilt from the whole server list on each pass, so it ends with one entry
                    // per record; an empty server list leaves it empty.
                    this.ImeiGpsList = vAssetList.Select(p => new ImeiGpsTime { Imei = p.vpkDeviceID, GpsTime = p.dGPSDateTime }).ToList();
                }
                // Runs even when the server returned no assets, so an empty result still closes
                // the dialog.
                UserDialogs.Instance.HideLoading();
            });

        }

        string uDeviceName;
        string uSpeedUnit;
        string uDistanceUnit;
        string uLastUpdated;
        string uLastAssetUpdateTime;


        /// <summary>
        /// update the timestamp of messages after every minute interval
        /// </summary>
        private void UpdateLastMessage()
        {
            // Iterates a copy of the list taken at call time.
            var vvalues = ImeiGpsList.ToArray();
            for (int i = 0; i < vvalues.Length; i++)
            {
                var vdata = vvalues[i];

                DateTime now = DateTime.UtcNow;
                DateTime vAssetUpdateTime = CommonServices.DateHelper.ParseDate(vdata.GpsTime);

                // Example: a GPS time of 10:00:00 against 10:02:30 UTC gives 2.5 minutes, so the
                // matching rows get fresh text; under one minute, the text set when the data
                // arrived stays.
                var vMinutes = (now - vAssetUpdateTime).TotalMinutes;



                if (vMinutes >= 1)
                {
                    var vAsset = _assetsListItems.Where(a => a.vpkDeviceID == vdata.Imei);
                    foreach (var item in vAsset)
                    {
                        item.dGPSDateTime = CustomMessages.GetTimerMessage(CommonServices.DateHelper.ParseDate(vdata.GpsTime));
                    }

                }
            }

        }


        /// <summary>
        /// timer refreshing the last message time
        /// </summary>
        private void MessageTimerCall()
        {
            // 60000 milliseconds gives one refresh a minute; returning true keeps the timer
            // running.
            Device.StartTimer(new TimeSpan(0, 0, 0, 0, 60000), () =>
            {

                UpdateLastMessage();
                return true;
            });
        }



        /// <summary>
        /// Update view with new asset data from signalr
        /// </summary>
        /// <param name="vNewData"></param>
        private void UpdateCurrentAssets(clsCommon vNewData)
        {

        

            // An exception anywhere here stops processing of the remaining matched rows and is
            // discarded, so no map event is raised for them.
            try
            {

                // Invariant culture keeps the decimal separator independent of the device locale.
                string vSpeed = vNewData.VehicleSpeed.ToString(CultureInfo.InvariantCulture);
                string vIgnition = vNewData.bIsIgnitionOn.ToString();

                var vAssetsList = _assetsListItems.Where(x => x.vpkDeviceID == vNewData.Deviceid);
                foreach (var item in vAssetsList)
                {


                    item.AssetImage = MonitorAssetsClass.GetImageIcon(vIgnition, vSpeed);
                    item.vTextMessage = vNewData.TextMessage;
                    // Units come from uSpeedUnit and uDistanceUnit set by the initial load,
                    // because live messages are converted without units of their own.
                    item.vVehicleSpeed = MonitorAssetsClass.ConvertSpeedToMilesPerHour(uSpeedUnit, vSpeed);
                    item.dGPSDateTime = CustomMessages.GetTimerMessage(CommonServices.DateHelper.ParseDate(vNewData.dGPSDateTime));
                    item.vLatitude = vNewData.Latitude;
                    item.vLongitude = vNewData.Longitude;
                    item.nAltitude = MonitorAssetsClass.ConvertMetresToFeet(uDistanceUnit, vNewData.nAltitude);
                    item.vOdometer = MonitorAssetsClass.ConvertDistanceToMiles(uDistanceUnit, vNewData.Odometer.ToString(CultureInfo.InvariantCulture));
                    item.vEventName = vNewData.EventName;
                    item.LastUpdate = vNewData.dGPSDateTime;
                    item.vHeading = vNewData.Heading.ToString();
                    item.vLongitude = vNewData.Longitude;
                    item.vLatitude = vNewData.Latitude;



                    this.uLastUpdated = vNewData.dGPSDateTime;
                    // Storing the new GPS time makes the minute timer measure from this message
                    // instead of from the initial load.
                    var vImeiGpsData = ImeiGpsList.FirstOrDefault(x => x.Imei == vNewData.Deviceid);
                    if (vImeiGpsData != null)
                        vImeiGpsData.GpsTime = vNewData.dGPSDateTime;

                    // The map payload carries the converted values just written to the row, with
                    // position and raw time taken from the message.
                    CommonServices.MapAccess mData = new CommonServices.MapAccess
                    {
                        MAltitude = item.nAltitude,
                        MHeading = item.vHeading,
                        MLastUpdate = vNewData.dGPSDateTime,
                        MLatitude = vNewData.Latitude,
                        MLongitude = vNewData.Longitude,
                        MOdometer = item.vOdometer,
                        MDeviceId = vNewData.Deviceid,
                        MAssetImage = item.AssetImage,
                        MDateTime = item.dGPSDateTime,
                        MSpeed = item.vVehicleSpeed,
                        MTextMessage = item.vTextMessage,
                        MLastMessage = item.vEventName
                    };


                    // Raised once per matching row; nothing happens when there are no subscribers.
                    OnMapAccessReceived?.Invoke(mData);


                }






            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// check signalr hub connection
        /// </summary>
        public void OnCheckAssetsConnection()
        {

            try
            {
                // Bind signalR connection to textblock and toggle message boxes
                // based on connection state
                TxtConnection.BindingContext = SignalRAssetClient;
                // The label text follows the client's ConnectionState property.
                TxtConnection.SetBinding(Label.TextProperty, "ConnectionState");

                SignalRAssetClient.OnMessageReceived += dataList =>
                {
                    // Rows are touched only after marshalling to the main thread, since the
                    // collection is bound to the list view.
                    Device.BeginInvokeOnMainThread(() => UpdateCurrentAssets(dataList));
                };


            }
            catch (Exception)
            {
            }
        }

      

        


        async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Clearing SelectedItem at the end raises this handler again with no selection,
                // and this return ends that second call.
                if (((ListView)sender).SelectedItem == null)
                    return;
            


                if (e.SelectedItem is Asset asset)
                {
                    // The map page receives the row's already converted display values and raw
                    // coordinates as separate arguments.
                    await this.Navigation.PushAsync(new MapPage(asset.AssetImage, asset.deviceName, asset.vTextMessage,
                        asset.driverName, asset.dGPSDateTime, asset.vVehicleSpeed, asset.LastUpdate, asset.vEventName,
                        asset.nAltitude, asset.vOdometer, asset.vHeading, asset.vLatitude, asset.vLongitude,asset.vpkDeviceID));
                }

                ((ListView)sender).SelectedItem = null;
            }
            catch (Exception)
            {
                // An exception from the cast or from navigation ends here and shows an alert.
                await DisplayAlert("Failed to obtain asset location", "try again", "Ok");
            }


        }
    }
}
