/*
 * Wraps a UI toggle with an error state: DisplayError shows a message and swaps the background
 * sprite, and Reset restores both.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoginToggle : MonoBehaviour
{
    [SerializeField] private Toggle toggle;

    public Toggle Toggle => toggle;

    [SerializeField] private Image toggleBackground;
    [SerializeField] private Sprite errorSprite;

    [SerializeField] private LoginUIErrorMessage errorMessage;

    private Sprite defaultSprite;
    
    /// <summary>
    /// Caches the sprite before any error swap so Reset can restore it.
    /// </summary>
    void Awake()
    {
        defaultSprite = toggleBackground.sprite;
    }

    void Start()
    {
        OnToggleValueChanged(Toggle.isOn);
    }

    public void Reset()
    {
        if(errorMessage)
            errorMessage.Hide();
            
        toggleBackground.sprite = defaultSprite;
    }

    public void DisplayError()
    {
        errorMessage.Display();

        if (errorSprite)
        {
            toggleBackground.sprite = errorSprite;
        }
    }

    /// <summary>
    /// Any change clears the error; an unchecked toggle also gets a white background.
    /// </summary>
    public void OnToggleValueChanged(bool isOn)
    {
        Reset();
		
        if (!isOn)
        {
            toggleBackground.color = Color.white;
        }
    }
}
