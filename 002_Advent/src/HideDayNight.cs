using UnityEngine;
using Advent.Core;

public class HideDayNight : MonoBehaviour
{
    public bool hideDuringDay = true;

    // Start is called before the first frame update
    void Start()
    {
        applyCurrentState(DateModel.instance.isNight());
    }

    public void applyCurrentState(bool isNight)
    {
        // With hideDuringDay false the object shows in the day and hides at night.
        if (!hideDuringDay)
        {
            //Inverts condition to hideDuringNight = true
            isNight = !isNight;
        }

        if (isNight)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
