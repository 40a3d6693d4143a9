/*
 * Holds one tracked asset's reported values, all as strings apart from sensors, and raises
 * PropertyChanged when a notifying property gets a new value. Most setters go through SetProperty,
 * which compares, stores and then calls OnPropertyChanged with the calling property's name. The
 * plain auto-properties skip that path and raise nothing.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace DorviVel.Model
{ 
    // The model to represent our asset
    public class Asset : INotifyPropertyChanged
    {
        #region Declare instaces 
        /// <summary>
        /// Raised by OnPropertyChanged with the changed property's name. It is null until something
        /// subscribes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Declare instaces for fields and properties by asset class
        string _deviceName;
        string _vpkDeviceID;
        string _vLongitude;
        string _vLatitude;
        string _vHeading;
        string _vReportID;
        string _vOdometer;
        string _vVehicleSpeed;
        string _dGPSDateTime;
        string _driverName;
        string _vTextMessage;
        string _vEventName;
        string _bIsIgnitionOn;
        string _iTrackerType;
        string _vDeviceName;
        string _ipkCommanTrackingID;
        string _iBatteryBackup;
        string _vRoadSpeed;
        string _nAltitude;

        string _distanceUnit;
        string _speedUnit;
        string _AssetImage;
        string _SpeedImage;
        string _LastUpdate;
        #endregion

        #region public and get, set Atributes for asset view
        //*public properties for _deviceName, _vpkDeviceID and _vLongitude, Latitude
        //*Name of the unit
        public string deviceName { get { return _deviceName; } set { SetProperty(ref _deviceName, value); } }

        //*key device
        public string vpkDeviceID { get { return _vpkDeviceID; } set { SetProperty(ref _vpkDeviceID, value); } }

        //*Assets properties
        public string vLongitude { get { return _vLongitude; } set { SetProperty(ref _vLongitude, value); } }
        public string vLatitude { get { return _vLatitude; } set { SetProperty(ref _vLatitude, value); } }
        public string vHeading { get { return _vHeading; } set { SetProperty(ref _vHeading, value); } }
        public string vOdometer { get { return _vOdometer; } set { SetProperty(ref _vOdometer, value); } }
        public string vVehicleSpeed { get { return _vVehicleSpeed; } set { SetProperty(ref _vVehicleSpeed, value); } }
        public string dGPSDateTime { get { return _dGPSDateTime; } set { SetProperty(ref _dGPSDateTime, value); } }
        public string driverName { get { return _driverName; } set { SetProperty(ref _driverName, value); } }
        public string vTextMessage { get { return _vTextMessage; } set { SetProperty(ref _vTextMessage, value); } }
        public string vEventName { get { return _vEventName; } set { SetProperty(ref _vEventName, value); } }
        public string bIsIgnitionOn { get { return _bIsIgnitionOn; } set { SetProperty(ref _bIsIgnitionOn, value); } }
        /// <summary>
        /// Auto-property: assigning iTrackerType raises no PropertyChanged, unlike the
        /// SetProperty-backed properties around it. The same holds for the other auto-properties
        /// below.
        /// </summary>
        public string iTrackerType { get; set; }
        public string vDeviceName { get { return _vDeviceName; } set { SetProperty(ref _vDeviceName, value); } }
        public string vSequenceID { get; set; }
        public string ipkCommanTrackingID { get; set; }
        public string iBatteryBackup { get; set; }
        public string vRoadSpeed { get; set; }
        public string nAltitude { get { return _nAltitude; } set { SetProperty(ref _nAltitude, value); } }
        /// <summary>
        /// Reference-typed and not notifying. Changing fields inside the Sensors object, or
        /// replacing it, raises nothing from this Asset.
        /// </summary>
        public Sensors sensors { get; set; }
        public string distanceUnit { get { return _distanceUnit; } set { SetProperty(ref _distanceUnit, value); } }
        public string speedUnit { get { return _speedUnit; } set { SetProperty(ref _speedUnit, value); } }
        public string AssetImage { get { return _AssetImage; } set { SetProperty(ref _AssetImage, value); } }
        public string LocationImage { get; set; }
        public string SpeedImage { get; set; }
        public string LastUpdate { get { return _LastUpdate; } set { SetProperty(ref _LastUpdate, value); } }
        public string TextColor { get; set; }
        #endregion

        #region Methods
        //Methods from INotifyPropertyChanged

        //When property is changed, Notify the view than property has changed by set a new propertyName
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // object.Equals treats two nulls as equal and compares strings by content. So setting
            // vHeading from "90" to "90" returns false with no event, while "90" to "180" stores
            // the new value and notifies.
            if (object.Equals(storage, value))
                return false;

            // Storing before raising lets handlers that read the property back see the new value.
            storage = value;
            // CallerMemberName fills propertyName with the calling member, so the vLatitude setter
            // raises "vLatitude" without passing a string that could drift from the property name.
            OnPropertyChanged(propertyName);
            return true;
        }

        //Called with a propertyName than has been changed
        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local before the null check keeps a handler that
            // unsubscribes between the check and the call from causing a null invocation.
            var eventHandler = this.PropertyChanged;
            if (eventHandler != null)
            {
                // The sender is this Asset, so one handler can tell which asset changed when it
                // listens to several.
                eventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
