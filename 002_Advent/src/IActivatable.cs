/// <summary>
/// Activates a code on the signed-in account; ActivatePage hands its code to whichever component
/// implements this (LoginManager on the login screen, UpsellManager in the upsell modal).
/// </summary>
public interface IActivatable
{
    void ActivateAsync(string code);
}
