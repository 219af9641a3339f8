/*
 * Switches the global Apple sign-in mode from a dropdown by writing
 * LoginConfig.useNativeAppleLogin, and hides its own object when no dropdown is assigned.
 */
using AppleAuth.Enums;
using TMPro;
using UnityEngine;

public class AuthSwitcher : MonoBehaviour
{
    [SerializeField] private TMP_Dropdown authDropdown;
    
    public void Start()
    {
        if (authDropdown == null)
        {
            gameObject.SetActive(false);
        }
    }

    public void OnDropdownChanged(TMP_Dropdown dropdown)
    {
        switch (dropdown.value)
        {
            // Index 0 selects the non-native flow; index 1 and any other index select native
            // login.
            case 0:
                LoginConfig.useNativeAppleLogin = false;
                break;
            case 1:
            default:
                LoginConfig.useNativeAppleLogin = true;
                break;
        }
    }
}
