// Stand-in for the Xam.Plugin.Geolocator package, which NuGet does not serve here: the phone's
// GPS. The position comes from the DORVIVEL_GPS setting ("lat,lon"); without it the request
// fails as it does on a phone with location turned off. Only the members the app calls.
using System;
using System.Globalization;
using System.Threading.Tasks;
using Plugin.Geolocator.Abstractions;

namespace Plugin.Geolocator.Abstractions
{
    public class Position
    {
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class GeolocationException : Exception
    {
        public GeolocationException(string message) : base(message)
        {
        }
    }
}

namespace Plugin.Geolocator
{
    public class Geolocator
    {
        public double DesiredAccuracy { get; set; }

        public Task<Position> GetPositionAsync(int timeoutMilliseconds = -1)
        {
            var setting = Environment.GetEnvironmentVariable("DORVIVEL_GPS");
            var parts = (setting ?? "").Split(',');
            if (parts.Length == 2
                && double.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var latitude)
                && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var longitude))
            {
                return Task.FromResult(new Position { Latitude = latitude, Longitude = longitude });
            }
            return Task.FromException<Position>(new GeolocationException("Location services are turned off"));
        }
    }

    public static class CrossGeolocator
    {
        public static Geolocator Current { get; } = new Geolocator();
    }
}
