// Stand-in for the Xamarin.Forms.GoogleMaps package, which NuGet does not serve here: a map view
// that draws nothing and keeps its pins and the region of its last MoveToRegion, so the screen
// stand-in and the tests can read them. Only the members the app calls.
using System;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.GoogleMaps
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public struct Distance
    {
        private Distance(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public static Distance FromMiles(double miles) => new Distance(miles * 1609.344);

        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * 1000);
    }

    public class MapSpan
    {
        private MapSpan(Position center, Distance radius)
        {
            Center = center;
            Radius = radius;
        }

        public Position Center { get; }
        public Distance Radius { get; }

        public static MapSpan FromCenterAndRadius(Position center, Distance radius) => new MapSpan(center, radius);
    }

    public enum PinType
    {
        Generic,
        Place,
        SavedPin,
        SearchResult
    }

    public class BitmapDescriptor
    {
        public string BundleName { get; set; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromBundle(string bundleName) => new BitmapDescriptor { BundleName = bundleName };
    }

    public class Pin
    {
        public PinType Type { get; set; }
        public string Label { get; set; }
        public string Address { get; set; }
        public Position Position { get; set; }
        public BitmapDescriptor Icon { get; set; }
        public float Rotation { get; set; }
    }

    public class MyLocationButtonClickedEventArgs : EventArgs
    {
    }

    public class Map : View
    {
        public ObservableCollection<Pin> Pins { get; } = new ObservableCollection<Pin>();
        public MapSpan VisibleRegion { get; private set; }
        public bool HasZoomEnabled { get; set; }
        public bool IsShowingUser { get; set; }

        public event EventHandler<MyLocationButtonClickedEventArgs> MyLocationButtonClicked;

        public void MoveToRegion(MapSpan mapSpan, bool animate = true) => VisibleRegion = mapSpan;

        // The renderer raises this when the user taps the map's my-location button.
        public void SendMyLocationButtonClicked() => MyLocationButtonClicked?.Invoke(this, new MyLocationButtonClickedEventArgs());
    }
}
