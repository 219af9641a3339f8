/*
 * Error label that starts hidden and, when shown, sizes its layout element to the text's preferred
 * height.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoginUIErrorMessage : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private LayoutElement errorLayoutElement;

    void Awake()
    {
        Hide();
    }

    public void SetMessageAndDisplay(string message)
    {
        // Text is set first so Display measures the new message.
        text.text = message;
        Display();
    }

    public void Display()
    {
        gameObject.SetActive(true);
        errorLayoutElement.minHeight = text.preferredHeight;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
