using System.Collections;
using System.Collections.Generic;
using AssetManager;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Advent.Core;

/// <summary>
/// Drives the status modal and the congratulation. Uses the same PlayerPrefs key and encoding as
/// ScavengerHuntTracker, so both read one record.
/// </summary>
public class ScavengerHuntUITracker : MonoBehaviour
{
    public static string PLAYERPREF_SH_TRACKER_KEY = "sh_found";
    public static string PLAYERPREF_SH_MODAL_SHOWN_KEY = "sh_modal_shown";
    private static bool foundAll = false;
    public string VictoryText = "Congratulations you found all the elves!";

    public GameObject desktopModal;
    public GameObject mobileModal;
    public GameObject aboutModal;
    // Mobile flipping also has about modal... this is better fed through an editor input for that reason

    public InputField dayFinder;

    public GameObject overlay;
    
    private TextMeshProUGUI titleText;

    SHModal ScavengerHuntModal;

    // This holds all of the UI elements of the modal.
    private ScavengerHuntUI[] scavengerUIs;

    private void Awake()
    {
        // Picks the desktop or mobile modal prefab once; everything below uses whichever was
        // instantiated.
        if (!DeviceUtils.isMobile(CheckConditionality.EditorValues.FORCE_DESKTOP))
        {
            ScavengerHuntModal = Instantiate(desktopModal, transform).GetComponent<SHModal>();
        }
        else
        {
            ScavengerHuntModal = Instantiate(mobileModal, transform).GetComponent<SHModal>();
        }       
    }

    private void Start()
    {
        // Add a listener to the modal's exit button, so that when it is clicked, the modal will be closed.
        ScavengerHuntModal.exitButton.onClick.AddListener(hideModal);
        // Add a listener to the modal's about button so that shows that modal when the about button is pressed
        ScavengerHuntModal.aboutButton.onClick.AddListener(openAboutModal);

        titleText = ScavengerHuntModal.titleText;
        // Hidden after the listeners are wired so the buttons work when it is later shown.
        ScavengerHuntModal.gameObject.SetActive(false);

        // Add a listener for the scavenger hunt to finish so that we can show the congrats result
        EventManager.instance.AddEventListener("showSHCongrats", showSHCongrats);

        // Fetch all ScavengerHuntUI components of the modal.
        scavengerUIs = ScavengerHuntModal.GetScavengerHuntUI().ToArray();

        if (GetAllItemsFound())
        {
            foundAll = true;
            // Restores the victory title on later runs, since the congratulation event fires only
            // at the moment of completion.
            updatePanelForCompletion();
        }
        else
        {
            // Once the player has visited any activity, record that the modal has been shown.
            if (!PlayerPrefs.HasKey(PLAYERPREF_SH_MODAL_SHOWN_KEY))
            {
                bool[] visitedActivities = DateModel.instance.VisitedActivities;

                foreach(bool visited in visitedActivities)
                {
                    if (visited)
                    {
                        PlayerPrefs.SetInt(PLAYERPREF_SH_MODAL_SHOWN_KEY, 1);
                        // Stops at the first visited activity; the key only needs writing once.
                        return;
                    }
                }
            }
        }
    }
    
    public void openAboutModal(){
        hideModal();
        UpdateShowAboutModal(true);
    }

    private void UpdateModal()
    {
        bool[] itemsFound = getFoundItems();

        for (int i = 0; i < scavengerUIs.Length; i++)
        {
            var ui = scavengerUIs[i];

            // ScavengerDay is 1-based here: day 1 reads index 0.
            if (itemsFound[ui.ScavengerDay - 1])
            {
                ui.ApplyCurrentStatus(ScavengerUIStatus.FOUND);
            }
            else
            {
                // Unfound days up to the current calendar day can still be found; later ones show
                // as inactive.
                if (DateModel.instance.CurrentCalendarDay >= ui.ScavengerDay)
                {
                    ui.ApplyCurrentStatus(ScavengerUIStatus.ACTIVE);
                }
                else
                {
                    ui.ApplyCurrentStatus(ScavengerUIStatus.INACTIVE);
                }
            }
        }
    }

    private void OnDestroy()
    {
        // Make sure we remove all event listeners that were added for this once it's destroyed.
        EventManager.instance.RemoveEventListener("showSHCongrats", showSHCongrats);
    }

    /// <summary>
    /// Marks the day typed into dayFinder as found, 1-based. Non-numeric text makes int.Parse
    /// throw. It does not check for completion or raise the congratulation.
    /// </summary>
    public void FoundItemsOnDay(){

        int day = int.Parse(dayFinder.text);
        bool[] PlayerPrefsDays;

        if (PlayerPrefs.HasKey(PLAYERPREF_SH_TRACKER_KEY))
        {
            PlayerPrefsDays = getFoundItems();
        }
        else
        {
            PlayerPrefsDays = new bool[DateModelConfig.MAX_DAYS];
        }

        // Only give points for unopened days within the limits of the days in DECEMBER
        if (day > 0 && day <= DateModelConfig.MAX_DAYS && !PlayerPrefsDays[day - 1])
        {
            PlayerPrefsDays[day - 1] = true;
            
            PlayerPrefs.SetString(PLAYERPREF_SH_TRACKER_KEY, foundItemsToString(PlayerPrefsDays));
        }
    }

    /// <summary>
    /// Day is 1-based, unlike ScavengerHuntTracker.foundItem. Repeated or out-of-range days change
    /// nothing.
    /// </summary>
    public static void foundItem(int day)
    {
        bool[] PlayerPrefsDays;

        if (PlayerPrefs.HasKey(PLAYERPREF_SH_TRACKER_KEY))
        {
            PlayerPrefsDays = getFoundItems();
        }
        else
        {
            PlayerPrefsDays = new bool[DateModelConfig.MAX_DAYS];
        }

        // Only give points for unopened days within the limits of the days in day
        if (day > 0 && day <= DateModelConfig.MAX_DAYS && !PlayerPrefsDays[day - 1])
        {
            PlayerPrefsDays[day - 1] = true;

            // Saved first because GetAllItemsFound reads the stored string.
            PlayerPrefs.SetString(PLAYERPREF_SH_TRACKER_KEY, foundItemsToString(PlayerPrefsDays));

            if (GetAllItemsFound())
            {
                foundAll = true;
                EventManager.instance.DispatchEvent("showSHCongrats");
            }
        }
    }

    public static bool[] getFoundItems()
    {
        bool[] output = new bool[DateModelConfig.MAX_DAYS];

        if (PlayerPrefs.HasKey(PLAYERPREF_SH_TRACKER_KEY))
        {
            string playerPrefString = PlayerPrefs.GetString(PLAYERPREF_SH_TRACKER_KEY);

            for (int i = 0; i < playerPrefString.Length; i++)
            {
                output[i] = playerPrefString[i] == '0' ? false : true;
            }
        }
        return output;
    }

    public static bool GetAllItemsFound()
    {
        if (PlayerPrefs.HasKey(PLAYERPREF_SH_TRACKER_KEY))
        {
            bool[] days = getFoundItems();

            foreach (bool day in days)
            {
                if (!day)
                {
                    return false;
                }
            }
        }
        else
        {
            return false;
        }

        return true;
    }

    private static string foundItemsToString(bool[] arr)
    {
        string output = "";

        foreach (bool item in arr)
        {
            output += (item ? '1' : '0');
        }

        return output;
    }

    private void showUIModal(object e)
    {
        showModal();
    }

    public void showModal()
    {
        UpdateShowAboutModal(false);
        UpdateModal();
        ScavengerHuntModal.gameObject.SetActive(true);
        overlay.SetActive(true);

        // This is only used for replaying the SH success animation. 
        if (foundAll && GetAllItemsFound())
        {
            EventManager.instance.DispatchEvent("VictoryAnimationTriggered");
        }        
    }
    
    public void UpdateShowAboutModal(bool show){
        overlay.SetActive(show);
        aboutModal.SetActive(show);
    }
    /**
     * This function closes the UI modal.
     */
    public void hideModal()
    {
        ScavengerHuntModal.gameObject.SetActive(false);
        overlay.SetActive(false);
    }

    private void showSHCongrats(object e)
    {
        updatePanelForCompletion();
        StartCoroutine(showModalAfterCompletion());
    }

    private void updatePanelForCompletion()
    {
        titleText.text = VictoryText;
        titleText.fontSize = 52;
    }

    private IEnumerator showModalAfterCompletion()
    {
        // Waits 6.2 seconds before opening the modal so the congratulation plays first.
        yield return new WaitForSeconds(6.2f);
        showModal();
    }
}
