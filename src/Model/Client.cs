namespace DorviVel.Model
{
    // A client company of the account, as listed beside its assets
    public class Client
    {
    }
}
