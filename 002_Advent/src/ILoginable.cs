/// <summary>
/// Signs a user in with email and password; SignInPage holds its implementer as a MonoBehaviour
/// and casts it on submit. Results come back as EventManager events, not return values.
/// </summary>
public interface ILoginable
{
    void Login(string email, string password);
}
