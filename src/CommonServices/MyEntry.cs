/*
 * Subclass of Entry that adds no behaviour, giving it its own type.
 */
using Xamarin.Forms;

namespace DorviVel.CommonServices
{
    public class MyEntry : Entry
    {
        public MyEntry()
        {
        }
    }
}
