/*
 * Shows one tracked asset on a Google map beside a panel of its details. Each constructor fills
 * the same private fields, either from passed-in strings or from the first asset returned for the
 * stored credentials. It then calls UpdateUi to copy them into the labels and UpdateCurrentPin to
 * draw a single rotated pin and centre the map on it. The device's GPS fix is fetched
 * asynchronously into CurrentPosition, which AutozoomMap later reads to frame both the device and
 * the asset. Updates delivered through a MapAccess callback overwrite the fields for the matching
 * device, refresh the labels and move the pin without moving the camera.
 */
using Acr.UserDialogs;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using DorviVel.CommonServices;
using DorviVel.Helpers;
using DorviVel.Helpers.DistanceCalculation;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;
using Position = Xamarin.Forms.GoogleMaps.Position;

namespace DorviVel.Views
{
    public partial class MapPage
    {
        /// <summary>
        /// Pin icon files; GetAssetImage picks index 0 or 1 by exact name match and index 2 for
        /// anything else.
        /// </summary>
        private readonly string[] _bundles = { "mobileAppArrowGreen.png", "mobileAppArrowgray.png", "mobileAppArrowOrange.png" };

        private string _assetImage;
        private string DeviceName;
        private string TextMessage;
        private string DriverName;
        private string MDateTime;
        private string Speed;
        private string LastUpdate;
        private string LastMessage;
        private string Altitude;
        private string Odometer;
        private string Heading;

        /// <summary>
        /// Asset coordinates in decimal degrees, parsed with the invariant culture so a '.'
        /// separator works under any device locale.
        /// </summary>
        private double Latitude;
        private double Longitude;
        private string AssetImage;
        /// <summary>
        /// Whole degrees parsed from the heading text; UpdateUi rotates the detail image by this
        /// amount.
        /// </summary>
        private int RotationValue;


        private int ScrollValue;

        private IEnumerable<Model.Asset> result;
        private List<Model.Asset> PopResults;
        private int _counter;
        private bool isZoomed;
        private double currentLatitude;
        private double currentLongitude;

        /// <summary>
        /// Every value arrives as text. Latitude and longitude must parse as invariant-culture
        /// doubles and heading as an integer, otherwise the constructor throws before the map is
        /// set up; lastUpdate is converted to local time for display.
        /// </summary>
        public MapPage(string assetImage, string deviceName, string textMessage, string driverName, string dateTime, string speed, string lastUpdate,
           string lastMessage, string altitude, string odometer, string heading, string latitude, string longitude, string deviceId)
        {
            InitializeComponent();

            _assetImage = assetImage;
            AssetImage = _assetImage;

            DeviceName = deviceName;
            TextMessage = textMessage;
            DriverName = driverName;
            MDateTime = dateTime;
            Speed = speed;
            var time = DateHelper.ParseDate(lastUpdate).ToLocalTime();
            LastUpdate = time.ToString();
            LastMessage = lastMessage;
            Altitude = altitude;
            Odometer = odometer;
            Heading = heading;

            Latitude = double.Parse(latitude, CultureInfo.InvariantCulture);
            Longitude = double.Parse(longitude, CultureInfo.InvariantCulture);
            RotationValue = int.Parse(heading);
            _deviceId = deviceId;
            // Labels and pin are set before the GPS lookup starts, so the asset shows without
            // waiting for a fix.
            UpdateUi();
            UpdateCurrentPin();
            //for the location button
            MvPmap.HasZoomEnabled = false;
            MvPmap.IsShowingUser = true;

            //populate Asset Information from asset veiw one click caller
            OnMapAccessCall();
            // Not awaited; CurrentPosition stays null until a fix arrives, or for good if the
            // 10-second timeout passes.
            WorkOnPosition();
            MvPmap.MyLocationButtonClicked += MvPmap_MyLocationButtonClicked;
            // Runs once the synchronous setup is done, while the GPS lookup may still be pending.
            UserDialogs.Instance.HideLoading();
        }

        private async void Wait()
        {
            if (Device.OS == TargetPlatform.Android)
            {
                UserDialogs.Instance.ShowLoading("please wait...");
                await Task.Delay(3000);
            }
        }

        private void MvPmap_MyLocationButtonClicked(object sender, MyLocationButtonClickedEventArgs e)
        {
            MessageHelperToast.MessageToast("Showing your current location");
        }

        /// <summary>
        /// Marshals onto the UI thread, ignores data for any device other than the one shown, then
        /// overwrites the fields. LastUpdate is stored as received, without the local-time
        /// conversion the constructor applies. UpdateAssetLocation replaces the pin but leaves the
        /// camera where it is.
        /// </summary>
        private void UpdateNewUI(CommonServices.MapAccess mapAccess)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (_deviceId != mapAccess.MDeviceId) return;
                TextMessage = mapAccess.MTextMessage;
                Heading = mapAccess.MHeading;
                Longitude = double.Parse(mapAccess.MLongitude, CultureInfo.InvariantCulture);
                Latitude = double.Parse(mapAccess.MLatitude, CultureInfo.InvariantCulture);
                LastMessage = mapAccess.MLastMessage;
                LastUpdate = mapAccess.MLastUpdate;
                AssetImage = mapAccess.MAssetImage;
                RotationValue = int.Parse(Heading);
                MDateTime = mapAccess.MDateTime;
                Altitude = mapAccess.MAltitude;
                Odometer = mapAccess.MOdometer;
                Speed = mapAccess.MSpeed;
                UpdateUi();
                UpdateAssetLocation();
            });
        }

        /// <summary>
        /// Subscribes to OnMapAccessReceived on a newly created AssetsViewPage instance;
        /// UpdateNewUI runs whenever that instance raises the event.
        /// </summary>
        private void OnMapAccessCall()
        {
            var assetView = new AssetsViewPage();
            assetView.OnMapAccessReceived += dataList =>
            {
                //update ui  and google MAP methods

                UpdateNewUI(dataList);
            };
        }

        /// <summary>
        /// Redraws the pin from the stored fields and recentres on it at a one-mile radius.
        /// </summary>
        private void Recenter_Clicked(object sender, EventArgs e)
        {
            MessageHelperToast.MessageToast("Showing current asset Location");
            UpdateCurrentPin();
        }

        /// <summary>
        /// Frames device and asset together using the fix WorkOnPosition cached; no new GPS request
        /// is made here.
        /// </summary>
        private void MnTrackAsset_Clicked(object sender, EventArgs e)
        {
            MessageHelperToast.MessageToast("Showing both asset and your device location.Live asset tracking.");
            AutozoomMap();
        }

        /// <summary>
        /// Used when the page is opened from the drawer: the first asset is loaded here instead of
        /// being passed in.
        /// </summary>
        public MapPage()
        {
            InitializeComponent();
            //populate Asset Information from asset veiw one click caller
            OnMapAccessCall();
            FromSingleFirstAsset();
            WorkOnPosition();
            MvPmap.HasZoomEnabled = false;
            MvPmap.IsShowingUser = true;
            MvPmap.MyLocationButtonClicked += MvPmap_MyLocationButtonClicked;
        }
        /// <summary>
        /// Fetches the stored credentials, loads the asset list and uses its first entry, filling
        /// the same fields as the other constructor. With no assets an alert is shown. Any
        /// exception, such as a failed coordinate parse or a non-integer heading, is swallowed and
        /// leaves the panel and map empty.
        /// </summary>
        private void FromSingleFirstAsset()
        {
            try
            {
                var credential = AssetServices.GetUserPassword();
                // Passes the credential entry at index 1 first and the entry at index 0 second.
                var firstAsset = AssetServices.GetAssets(credential[1], credential[0]).FirstOrDefault();

                if (firstAsset != null)
                {
                    var dateTime = CustomMessages.GetTimerMessage(DateHelper.ParseDate(firstAsset.dGPSDateTime));

                    _assetImage = MonitorAssetsClass.GetImageIcon(firstAsset.bIsIgnitionOn, firstAsset.vVehicleSpeed);
                    AssetImage = _assetImage;
                    DeviceName = firstAsset.deviceName;
                    TextMessage = firstAsset.vTextMessage;
                    DriverName = firstAsset.driverName;
                    MDateTime = dateTime;
                    Speed = firstAsset.vVehicleSpeed;
                    // GetLastMessage turns the GPS timestamp into local-time text, or an empty
                    // string if it cannot be parsed.
                    LastUpdate = GetLastMessage(firstAsset.dGPSDateTime);
                    LastMessage = firstAsset.vEventName;
                    Altitude = firstAsset.nAltitude;
                    Odometer = firstAsset.vOdometer;
                    Heading = firstAsset.vHeading;

                    Latitude = double.Parse(firstAsset.vLatitude, CultureInfo.InvariantCulture);
                    Longitude = double.Parse(firstAsset.vLongitude, CultureInfo.InvariantCulture);
                    RotationValue = int.Parse(firstAsset.vHeading);
                    _deviceId = firstAsset.vpkDeviceID;
                    UpdateUi();
                    UpdateCurrentPin();
                }
                else
                {
                    DisplayAlert("No Assets", "The user account contains empty assets", "Ok");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Maps an icon name to a bundled file by exact match. For example, 'mobileAppArrowgray'
        /// gives mobileAppArrowgray.png, while null, different casing or a name that already ends
        /// in .png falls to the default, mobileAppArrowOrange.png.
        /// </summary>
        private string GetAssetImage(string imageicon)
        {
            var tempAssetImage = "";
            switch (imageicon)
            {
                case "mobileAppArrowGreen":
                    tempAssetImage = _bundles[0];
                    break;
                case "mobileAppArrowgray":
                    tempAssetImage = _bundles[1];
                    break;
                default:
                    tempAssetImage = _bundles[2];
                    break;
            }

            return tempAssetImage;
        }

        /// <summary>
        /// Builds a pin from the current fields, with its icon rotated by the heading. It replaces
        /// any pins on the map with this one and animates the camera to a one-mile radius around
        /// it. If the heading does not parse as a float, or anything else throws, the map is left
        /// as it was.
        /// </summary>
        private void UpdateCurrentPin()
        {
            try
            {
                //added custom pins
                var assetPin = new Pin
                {
                    Type = PinType.Place,
                    Label = DeviceName,
                    Address = TextMessage,
                    Position = new Position(Latitude, Longitude),
                    Icon = BitmapDescriptorFactory.FromBundle(GetAssetImage(AssetImage)),
                    Rotation = float.Parse(Heading)
                };
                // The map is cleared first so each recenter tap keeps a single pin.
                MvPmap.Pins.Clear();
                MvPmap.Pins.Add(assetPin);
                MvPmap.MoveToRegion(MapSpan.FromCenterAndRadius(assetPin.Position, Distance.FromMiles(1)), true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Draws the same pin as UpdateCurrentPin, but it has no try/catch and does not move the
        /// camera.
        /// </summary>
        private void UpdateAssetLocation()
        {
            MvPmap.Pins.Clear();
            var assetPin = new Pin
            {
                Type = PinType.Place,
                Label = DeviceName,
                Address = TextMessage,
                Position = new Position(Latitude, Longitude),
                Icon = BitmapDescriptorFactory.FromBundle(GetAssetImage(AssetImage)),
                Rotation = float.Parse(Heading)
            };
            MvPmap.Pins.Add(assetPin);
        }

        private async void AutozoomMapWithNewPosition()
        {
            try
            {
                var locator = CrossGeolocator.Current;
                locator.DesiredAccuracy = 50;
                var position = await locator.GetPositionAsync(timeoutMilliseconds: 3000);

                currentLatitude = position.Latitude;
                currentLongitude = position.Longitude;


                var latitudes = new List<double>();
                var longitudes = new List<double>();

                latitudes.Add(currentLatitude);
                longitudes.Add(currentLongitude);

                if (MvPmap.Pins != null)
                {
                    foreach (var pins in MvPmap.Pins.ToList())
                    {
                        //remoeve assets last pin update, leaving current device user one on the map
                        MvPmap.Pins.Clear();
                        MvPmap.Pins.Add(pins);

                        latitudes.Add(pins.Position.Latitude);
                        longitudes.Add(pins.Position.Longitude);
                    }
                }

                var maxLat = latitudes[1];
                var minLat = latitudes[0];
                var maxLon = longitudes[1];
                var minLon = longitudes[0];

                var centerLatitude = (maxLat + minLat) / 2;
                var centerLongitude = (maxLon + minLon) / 2;
                var distancekilometers = GeoCodeCalc.CalcDistance(maxLat, maxLon, minLat, minLon, GeoCodeCalcMeasurement.Kilometers);

                MvPmap.MoveToRegion(
                    MapSpan.FromCenterAndRadius(
                        new Position(centerLatitude, centerLongitude), Distance.FromKilometers(distancekilometers)), true);
                MvPmap.IsShowingUser = true;
            }
            catch (Exception)
            {
                MessageHelperToast.MessageToast("Error in retrieving user location,Check device location");
            }
        }

        /// <summary>
        /// Requests a fix with 50 m desired accuracy and a 10-second timeout and caches it in
        /// CurrentPosition for AutozoomMap. Being async void, it lets callers continue at once; on
        /// failure only Android shows an alert.
        /// </summary>
        private async void WorkOnPosition()
        {
            try
            {
                var locator = CrossGeolocator.Current;
                locator.DesiredAccuracy = 50;
                var position = await locator.GetPositionAsync(timeoutMilliseconds: 10000);
                CurrentPosition = position;
            }
            catch (Exception)
            {
                if (Device.OS == TargetPlatform.Android)
                {
                    await DisplayAlert("Notification", "Unable to get GPS Location,please enable location services",
                        "Ok");
                }
            }
        }
        /// <summary>
        /// Null until WorkOnPosition completes successfully.
        /// </summary>
        private Plugin.Geolocator.Abstractions.Position CurrentPosition;
        /// <summary>
        /// Device whose MapAccess updates UpdateNewUI accepts.
        /// </summary>
        private string _deviceId;
        private Plugin.Geolocator.Abstractions.Position GetCurrentLocation()
        {
            return CurrentPosition;
        }

        /// <summary>
        /// Reads the cached fix; if it is still null, the property access throws and the catch
        /// shows the toast instead of moving the map.
        /// </summary>
        private void AutozoomMap()
        {
            try
            {
                var position = GetCurrentLocation();
                currentLatitude = position.Latitude;
                currentLongitude = position.Longitude;


                var latitudes = new List<double>();
                var longitudes = new List<double>();

                // Index 0 of each list is always the device position.
                latitudes.Add(currentLatitude);
                longitudes.Add(currentLongitude);

                if (MvPmap.Pins != null)
                {
                    // Pins is copied first because the loop modifies it. Each pass clears the map
                    // and re-adds the current pin, so only the last pin remains afterwards; each
                    // pin's coordinates are appended after the device's.
                    foreach (var pins in MvPmap.Pins.ToList())
                    {
                        //remoeve assets last pin update, leaving current device user one on the map
                        MvPmap.Pins.Clear();
                        MvPmap.Pins.Add(pins);

                        latitudes.Add(pins.Position.Latitude);
                        longitudes.Add(pins.Position.Longitude);
                    }
                }

                // maxLat and maxLon come from index 1, the first pin, and minLat and minLon from
                // index 0, the device; no comparison is made. With no pins, index 1 throws and the
                // catch shows the error toast.
                var maxLat = latitudes[1];
                var minLat = latitudes[0];
                var maxLon = longitudes[1];
                var minLon = longitudes[0];

                // Example: a device at (10, 20) and an asset at (12, 24) give a centre of (11,
                // 22). The distance between the two points becomes the radius, so the circle
                // reaches twice as far as either point lies from the centre.
                var centerLatitude = (maxLat + minLat) / 2;
                var centerLongitude = (maxLon + minLon) / 2;
                var distancekilometers = GeoCodeCalc.CalcDistance(maxLat, maxLon, minLat, minLon, GeoCodeCalcMeasurement.Kilometers);

                MvPmap.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(centerLatitude, centerLongitude), Distance.FromKilometers(distancekilometers)), true);
                MvPmap.IsShowingUser = true;
            }
            catch (Exception)
            {
                MessageHelperToast.MessageToast("Error in retrieving user location,Check device location");
            }
        }
        /// <summary>
        /// Returns the parsed timestamp as local-time text, or an empty string when parsing throws.
        /// </summary>
        private string GetLastMessage(string lastMessagePass)
        {
            var lastMessage = "";
            try
            {
                var lastUpdateValue = DateHelper.ParseDate(lastMessagePass);
                lastMessage = lastUpdateValue.ToLocalTime().ToString();
                return lastMessage;
            }
            catch (Exception)
            {
                return lastMessage;
            }
        }

        /// <summary>
        /// Copies the fields into the detail labels; the asset image is rotated by RotationValue
        /// degrees.
        /// </summary>
        private void UpdateUi()
        {
            //add the image in a label
            txtAssetImage.Source = AssetImage;
            txtAssetImage.Rotation = RotationValue;
            txtAssetName.Text = DeviceName;
            txtLocation.Text = TextMessage;
            txtDateTime.Text = MDateTime;
            txtSpeed.Text = Speed;
            txtLastUpdate.Text = LastUpdate;
            txtLastMessage.Text = LastMessage;
            txtAltitude.Text = Altitude;
            txtOdometer.Text = Odometer;
            txtDriver.Text = DriverName;
        }
    }
}
