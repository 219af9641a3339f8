/// <summary>
/// Web sign-in providers; the name goes into the sign-in request URL as the provider parameter.
/// </summary>
public enum SignInProvider
{
    Apple
}
