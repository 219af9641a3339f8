/*
 * On Awake, writes the app's persistent data folder into this object's TMP_Text label.
 */
using UnityEngine;
using TMPro;

public class KlondikeDebugText : MonoBehaviour
{
    void Awake()
    {
        GetComponent<TMP_Text>().text = "<b>Save State Location:</b>\n" + Application.persistentDataPath;
    }
}
