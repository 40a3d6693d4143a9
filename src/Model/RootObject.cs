using System.Collections.Generic;

namespace DorviVel.Model
{
    // The assets answer of the tracking server
    public class RootObject
    {
        public List<Asset> assets { get; set; }
        public List<Client> clients { get; set; }
    }
}
