/*
 * Static login settings: sign-in and link addresses, accepted product codes and redeem words, the
 * app-shield settings address, and a PlayerPrefs-backed Apple native login flag.
 */
using System.Collections.Generic;
using Advent.API;
using UnityEngine;

public class LoginConfig
{
	public const string USES_APPLE_NATIVE_AUTH = "USES_APPLE_NATIVE_AUTH";
	
	private const string stageAppShieldSettingsURL = "https://appshields.example/LakeDistrictAdvent/app-shields/cold_settings.json";
	private const string productionAppShieldSettingsURL = "https://appshields.example/LakeDistrictAdvent/app-shields/settings.json";
	
	public static string desktopPurchaseLink = "https://www.cardshop.example/advent?source=jl556";
	/// <summary>
	/// Both sign-in request strings carry two format placeholders, {0} and {1}, which must be
	/// filled before use.
	/// </summary>
	public static string stageThirdPartySignInRequest = "https://stage.cardshop.example/auth/advent/signin?provider={0}&source={1}&advent=lakedistrict";
	public static string productionThirdPartySignInRequest = "https://www.cardshop.example/auth/advent/signin?provider={0}&source={1}&advent=lakedistrict";
	public static string adventLearnMoreLink = "https://www.cardshop.example/faq?source=jl556";
	public static string adventForgotPasswordLink = "https://www.cardshop.example/forgot";
	public static string deepLinkUrl = "lakedistrictadventcalendar://";
	public static List<string> AcceptableProductCodes = new List<string>()
	{
		"com.alverio.advent.lakedistrict2026.general.products.3564812",
		"Lake-District"
	};

	public static List<string> AcceptableRedeemWords = new List<string>()
	{
		"redeemed"
	};

	/// <summary>
	/// The stage URL is never returned. Setting ADVENT_APPSHIELDS_URL points the request at a server on this machine
	/// (tests serve the JSON on loopback); unset, this machine's port 8080 is asked, never the outside production address.
	/// </summary>
	public static string AppShieldSettingsURL => System.Environment.GetEnvironmentVariable("ADVENT_APPSHIELDS_URL") ?? localAppShieldSettingsURL;
	private const string localAppShieldSettingsURL = "http://127.0.0.1:8080/LakeDistrictAdvent/app-shields/settings.json";

	public static bool useNativeAppleLogin {
		// Stored as an int: 1 reads as true, and any other value, including an unset key, reads as
		// false.
		get => PlayerPrefs.GetInt(USES_APPLE_NATIVE_AUTH, 0) == 1;
		set => PlayerPrefs.SetInt(USES_APPLE_NATIVE_AUTH, value ? 1 : 0);
	}

	public static string ThirdPartySignInRequest
	{
		get
		{
            // Only STAGE selects the stage request; any other environment gets the production one.
            if(AGIApiManager.Instance.CurrentEnvironment == AGIEnvironment.STAGE)
            {
				return stageThirdPartySignInRequest;
			}
            return productionThirdPartySignInRequest;
		}
	}
}
