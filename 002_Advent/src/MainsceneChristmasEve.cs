using UnityEngine;
using Advent.Core;

public class MainsceneChristmasEve : MonoBehaviour
{
    public bool hideOnXmasEve = false;
    // Start is called before the first frame update
    void Start()
    {
        if(DateModel.instance.CurrentCalendarDay == 24)
        {
            gameObject.SetActive(!hideOnXmasEve);
        }
        else
        {
            gameObject.SetActive(hideOnXmasEve);
        }
    }
}
