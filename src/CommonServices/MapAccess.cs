/*
 * Property bag for one map marker. Every value, including coordinates, speed and timestamps, is
 * kept as a string, so callers format and parse these values themselves.
 */
namespace DorviVel.CommonServices
{
    public class MapAccess
    {
        public string MLongitude { get; set; }
        public string MLatitude { get; set; }
        public string MOdometer { get; set; }
        public string MAltitude { get; set; }
        public string MLastMessage { get; set; }
        public string MTextMessage { get; set; }
        public string MLastUpdate { get; set; }
        public string MHeading { get; set; }
        public string MDeviceId { get; set; }
        public string MAssetImage { get; set; }
        public string MDateTime { get; set; }
        public string MSpeed { get; set; }
    }
}
