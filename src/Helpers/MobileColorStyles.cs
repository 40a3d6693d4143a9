namespace DorviVel.Helpers
{
    // The account's navigation bar colours, as hex strings
    public static class MobileColorStyles
    {
        public static string BarBackgroundColor { get; set; }
        public static string BarTextColor { get; set; }
    }
}
