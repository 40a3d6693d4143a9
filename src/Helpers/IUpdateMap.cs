/*
 * Contract for any type that can be told to refresh its map.
 */
namespace DorviVel.Helpers
{
    public interface IUpdateMap
    {
        void UpdateMap();
    }
}
