/*
 * Turns the degree differences into radians and feeds them to the haversine formula, with the
 * earth radius of the chosen unit.
 */
using System;

namespace DorviVel.Helpers.DistanceCalculation
{
    public enum GeoCodeCalcMeasurement
    {
        Miles,
        Kilometers
    }

    /// <summary>
    /// Great-circle distance between two points given in degrees (haversine formula).
    /// </summary>
    public static class GeoCodeCalc
    {
        private const double EarthRadiusInMiles = 3958.8;
        private const double EarthRadiusInKilometers = 6371.0;

        public static double CalcDistance(double lat1, double lng1, double lat2, double lng2, GeoCodeCalcMeasurement m)
        {
            // Any value but Miles, Kilometers included, takes the kilometre radius.
            var radius = m == GeoCodeCalcMeasurement.Miles ? EarthRadiusInMiles : EarthRadiusInKilometers;
            var dLat = ToRadian(lat2 - lat1);
            var dLng = ToRadian(lng2 - lng1);
            var a = Math.Pow(Math.Sin(dLat / 2), 2)
                    + Math.Cos(ToRadian(lat1)) * Math.Cos(ToRadian(lat2)) * Math.Pow(Math.Sin(dLng / 2), 2);
            // Min(1, …) keeps Asin in range when rounding lifts √a past 1 near antipodes; one
            // degree of latitude gives about 111.19 km.
            return radius * 2 * Math.Asin(Math.Min(1, Math.Sqrt(a)));
        }

        private static double ToRadian(double degrees)
        {
            return degrees * Math.PI / 180;
        }
    }
}
