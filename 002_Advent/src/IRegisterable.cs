/// <summary>
/// Creates an account from the registration page's fields; RegisterPage casts its manager to it.
/// </summary>
public interface IRegisterable
{
    void Register(string firstName, string lastName, string email, string password, bool acceptedTerms, bool subscribedToNewsletter, string country = "");
}
