namespace Templates
{
    /// <summary>
    /// Base of the data a popup is given before it is shown.
    /// </summary>
    public class BasePopupDTO
    {
    }
}
