using System;

namespace DorviVel.Helpers
{
    // One entry of the slide-out menu
    public class MasterPageItem
    {
        public string Title { get; set; }
        public string IconSource { get; set; }
        public Type TargetType { get; set; }
    }
}
