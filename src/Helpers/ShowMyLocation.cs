namespace DorviVel.Helpers
{
    /// <summary>
    /// Callback with no arguments, used to ask a view to show the current location.
    /// </summary>
    public delegate void ShowMyLocation();
}
