/*
 * Login text field with an inline error state. ShowError swaps in the error sprite and expands the
 * error section; Reset restores the normal look; Clear also empties the text. Enable and Disable
 * set the opacity and input lock through a CanvasGroup. Start resets and enables once, undoing any
 * Disable made before the first frame.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoginInput : MonoBehaviour
{

    [SerializeField] private TMP_InputField inputField;
    [SerializeField] private Image inputFieldImage;
    [SerializeField] private GameObject errorSection;
    [SerializeField] private TextMeshProUGUI errorText;
    [SerializeField] private Sprite errorSprite;
    [SerializeField] private Sprite normalSprite;

    private CanvasGroup myCanvasGroup;
    private float disableAlpha = 0.5f;
    
    public TMP_InputField InputField => inputField;
    /// <summary>
    /// The same field as InputField, under a second name.
    /// </summary>
    public TMP_InputField Input => inputField;
    
    void Awake()
    {
        myCanvasGroup = gameObject.GetOrAddComponent<CanvasGroup>();
    }
    void Start()
    {
        Reset();
        Enable();
    }
    public void Reset()
    {
        inputFieldImage.sprite = normalSprite;
        errorSection.SetActive(false);
        errorText.text = "";
    }

    public void Clear()
    {
        Reset();
        inputField.text = "";
    }

    public void ShowError(string message)
    {
        inputFieldImage.sprite = errorSprite;
        errorSection.SetActive(true);
        errorText.text = message;
        // Needs a LayoutElement on the error section; minHeight follows the message's preferred
        // height so long errors are not clipped.
        errorSection.GetComponent<LayoutElement>().minHeight = errorText.preferredHeight;
    }

    public void Disable()
    {
        // Created lazily because Disable can run before Awake.
        if (myCanvasGroup == null)
        {
            myCanvasGroup = gameObject.GetOrAddComponent<CanvasGroup>();
        }

        myCanvasGroup.alpha = disableAlpha;
        inputField.interactable = false;
    }

    public void Enable()
    {
        if (myCanvasGroup == null)
        {
            myCanvasGroup = gameObject.GetOrAddComponent<CanvasGroup>();
        }

        myCanvasGroup.alpha = 1;
        inputField.interactable = true;
    }
}
