namespace Advent.API.Models.Args
{
    /// <summary>
    /// Arguments of a store purchase post. The IAP files import this namespace but build the
    /// purchase form by hand, so no member is read yet.
    /// </summary>
    public class PurchaseArgs
    {
    }
}
