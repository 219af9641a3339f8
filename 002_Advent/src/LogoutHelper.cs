using UnityEngine;
using Advent.API;
using Advent.Core;

public class LogoutHelper : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // The listener is never removed here, so it stays registered after this object is
        // destroyed.
        EventManager.instance.AddEventListener("onLogoutSuccessful", onLogoutSuccessful);
    }
    //Handle actual logout
    void onLogoutSuccessful(object e)
    {
        // Runs only after the event reports a successful logout, performing the API-side logout.
        AGIApiManager.Instance.Logout();
    }
}
