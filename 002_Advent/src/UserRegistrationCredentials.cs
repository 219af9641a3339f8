/*
 * A serializable record of sign-up data; the Apple flow fills it with the identity token as
 * password and "Apple" as provider.
 */
using System;

[Serializable]
public class UserRegistrationCredentials
{
    public string firstName;
    public string lastName;
    public string email;
    public string password;
    public string zipCode;
    public string country;
    public string birthday;
    public string permissions;
    public string provider;
    public string providerId;
}
