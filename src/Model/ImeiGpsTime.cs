namespace DorviVel.Model
{
    // The last GPS time of one device, by its IMEI
    public class ImeiGpsTime
    {
        public string Imei { get; set; }
        public string GpsTime { get; set; }
    }
}
