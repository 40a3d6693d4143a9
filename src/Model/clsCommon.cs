namespace DorviVel.Model
{
    // One live position update of a device, as the SignalR hub sends it
    public class clsCommon
    {
        public string Deviceid { get; set; }
        public string TextMessage { get; set; }
        public string dGPSDateTime { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string nAltitude { get; set; }
        public string EventName { get; set; }
        public double VehicleSpeed { get; set; }
        public double Odometer { get; set; }
        public int Heading { get; set; }
        public bool bIsIgnitionOn { get; set; }
    }
}
