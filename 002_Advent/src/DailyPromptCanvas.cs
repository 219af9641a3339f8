/*
 * Decides once per load whether to show the day's advent prompt, and builds that modal. Awake acts
 * only once the general onboarding key exists. It stays silent on day 0, after Christmas, when
 * today's activity is already visited, or when the prompt was already shown today; on day 1 it
 * shows a first-December reminder instead. ShowDailyPromptModal activates the current day's
 * prompt, writes the date with an ordinal suffix, and sizes the modal by lock state and day.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Advent.Core;

public class DailyPromptCanvas : MonoBehaviour
{
    public ExpandUI menuButton;
    public OnboardingPanel firstDecemberReminderModal;
    public GameObject dailyPromptModal;
    public GameObject overlay;
    public GameObject invisibleOverlay;               
    public GameObject UpsellPrefab;
    public TextMeshProUGUI todayDate;
    public GameObject[] dailyPrompts;
    public GameObject lockedText;

    private int currentDay;
    private bool seenFirstDecemberReminder;

    void Awake()
    {
        HideDailyPromptModal();
        if (PlayerPrefs.HasKey("GENERAL_ONBOARDING"))
        {
            currentDay = DateModel.instance.CurrentCalendarDay;

            // VisitedActivities and dailyPrompts are indexed from zero, so day 5 reads element 4.
            if (currentDay == 0 || DateModel.instance.isPastChristmas() || DateModel.instance.VisitedActivities[currentDay - 1] || PlayerPrefs.GetInt("LAST_DAY_PROMPT_SEEN", 0) == currentDay)
                return;

            if (currentDay == 1 && !seenFirstDecemberReminder)
            {
                // Returns before LAST_DAY_PROMPT_SEEN is recorded, so the reminder path does not
                // mark the daily prompt as seen.
                StartCoroutine(ShowFirstDecemberReminderModal());
                return;
            }

            ShowDailyPromptModal();
            // Recording the day keeps the prompt from showing again on later loads that same day.
            PlayerPrefs.SetInt("LAST_DAY_PROMPT_SEEN", currentDay);


        }
    }

    IEnumerator ShowFirstDecemberReminderModal()
    {
        //forceExpandUI ensures the button is selectable
        menuButton.forceExpandUI(true);
        // Stays on until ShowDailyPromptModal turns it off.
        invisibleOverlay.SetActive(true);
        //wait until end of frame otherwise forceExpandUI has no validation that its expanded
        yield return new WaitForEndOfFrame();

        firstDecemberReminderModal.gameObject.SetActive(true);
        firstDecemberReminderModal.AdjustPosition();
        seenFirstDecemberReminder = true;
    }

    public void ShowDailyPromptModal()
    {
        HideAllPrompts();
        // Hiding every prompt first leaves only today's visible; dailyPrompts needs at least
        // currentDay entries.
        dailyPrompts[currentDay - 1].SetActive(true);

        // Only days 1, 21, 2, 22, 3 and 23 get st, nd or rd; every other day, including 11 to 13,
        // gets th.
        if (currentDay == 1 || currentDay == 21)
        {
            todayDate.text = string.Format("Today is the {0}<sup>st</sup> of December.",
                currentDay);
        }
        else if (currentDay == 2 || currentDay == 22)
        {
            todayDate.text = string.Format("Today is the {0}<sup>nd</sup> of December.",
                currentDay);
        }
        else if (currentDay == 3 || currentDay == 23)
        {
            todayDate.text = string.Format("Today is the {0}<sup>rd</sup> of December.",
                currentDay);
        }
        else
        {
            todayDate.text = string.Format("Today is the {0}<sup>th</sup> of December.",
                currentDay);
        }

        // Height is set here, before the day-specific sizing below, because day 25 adds to
        // whatever height this branch chose.
        if (AccessControl.FullCalendarExperienceUnlocked())
        {
            DisplayUnlockedText();
        } else
        {
            DisplayLockedText();
        }

        if(currentDay == 18)
        {
            SetModalWidth(1660);
        }
        else if(currentDay == 21 || currentDay == 22)
        {
            SetModalWidth(1400);
        }
        else if(currentDay == 25)
        {
            SetModalWidth(1300);
            // Adds 255 to the height just set: 615 becomes 870 when unlocked, and 800 becomes 1055
            // when locked.
            SetModalHeight(GetModalSize().y + 255);
        }
        else
        {
            SetModalWidth(1300);
        }

        dailyPromptModal.gameObject.SetActive(true);
        overlay.SetActive(true);
        invisibleOverlay.SetActive(false);

    }

    private void DisplayUnlockedText()
    {
        lockedText.SetActive(false);
        SetModalHeight(615);
    }

    private void DisplayLockedText()
    {
        lockedText.SetActive(true);
        SetModalHeight(800);
    }

    /// <summary>
    /// Changes only the y of sizeDelta and keeps the width; SetModalWidth does the same for x.
    /// </summary>
    void SetModalHeight(float height)
    {
        RectTransform rt = dailyPromptModal.GetComponent<RectTransform>();
        Vector2 sizeDelta = rt.sizeDelta;
        sizeDelta.y = height;
        rt.sizeDelta = sizeDelta;
    }

    Vector2 GetModalSize()
    {
        return dailyPromptModal.GetComponent<RectTransform>().sizeDelta;
    }

    void SetModalWidth(float width)
    {
        RectTransform rt = dailyPromptModal.GetComponent<RectTransform>();
        Vector2 sizeDelta = rt.sizeDelta;
        sizeDelta.x = width;
        rt.sizeDelta = sizeDelta;
    }

    public void HideDailyPromptModal()
    {
        dailyPromptModal.gameObject.SetActive(false);
        overlay.SetActive(false);
    }

    void HideAllPrompts()
    {
        foreach(GameObject prompt in dailyPrompts)
        {
            prompt.SetActive(false);
        }
    }

    public void LearnMoreUpsell()
    {
        HideDailyPromptModal();

        // Mobile devices get the in-app upsell prefab; other platforms open the configured
        // learn-more link in a browser.
        if(DeviceUtils.isMobileDevice())
        {
            Instantiate(UpsellPrefab);
            return;
        }

        Application.OpenURL(LoginConfig.adventLearnMoreLink);
    }

    public void LearnMoreCottage()
    {

        Application.OpenURL("https://www.greetingstudio.example/cottage");
    }
}
