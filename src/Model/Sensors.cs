namespace DorviVel.Model
{
    // The sensor readings of an asset
    public class Sensors
    {
    }
}
