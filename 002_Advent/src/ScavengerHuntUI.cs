using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// One cell of the status grid; shows a day as inactive, active ("find me") or found.
/// </summary>
public class ScavengerHuntUI : MonoBehaviour
{
    [SerializeField]
    private Color inactiveColor = new Color(0,0,0,0.1f);
    [SerializeField]
    private Color activeColor = new Color(0,0,0,0.25f);
    [SerializeField]
    private Color inactiveTextColor = new Color(0.6941177f, 0.6901961f, 0.6705883f, 1);
    [SerializeField]
    private Color baseTextColor = new Color(0.254902f, 0.2392157f, 0.2156863f, 1);
    [SerializeField]
    private GameObject inactiveContainer;
    [SerializeField]
    private GameObject activeContainer;
    [SerializeField]
    private Image inactiveImage;
    [SerializeField]
    private TextMeshProUGUI inactiveText;
    [SerializeField]
    private TextMeshProUGUI activeText;
    [SerializeField]
    public int ScavengerDay;
    
    private ScavengerUIStatus myStatus;

    private void Awake()
    {
        // The material for the background needs to be unique to each element.
        // The current decor for ScavengerHuntUI, makes the background a color
        // other than default white when active. But one element going active
        // would make the material's color change for all those sharing it.
        //
        // To mitigate this we create a new instance and assign it.
        inactiveImage.material = new Material(inactiveImage.material);
    }

    /// <summary>
    /// The FOUND state uses the active container; the other two share the inactive one.
    /// </summary>
    public void ApplyCurrentStatus(ScavengerUIStatus status){
        inactiveContainer.gameObject.SetActive(status != ScavengerUIStatus.FOUND);
        activeContainer.gameObject.SetActive(status == ScavengerUIStatus.FOUND);

        switch(status)
        {
            case ScavengerUIStatus.INACTIVE:
            {
                inactiveImage.material.color = inactiveColor;
                inactiveText.text = ScavengerDay.ToString();
                inactiveText.color = inactiveTextColor;
            } break;
            case ScavengerUIStatus.ACTIVE:
            {
                inactiveImage.material.color = activeColor;
                inactiveText.text = "(find me)";
                inactiveText.color = baseTextColor;
            } break;
            case ScavengerUIStatus.FOUND:
            {
                activeText.text = ScavengerDay.ToString();
                activeText.color = baseTextColor;
            } break;
        }
    }
}
