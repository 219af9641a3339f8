/*
 * Binds a dropdown to the saved card set index. On a change, it saves the current solitaire game,
 * stores the new index in PlayerPrefs and reloads the active scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

public class SolitaireCardsetSelector : MonoBehaviour
{
    public Dropdown dropDown;
    public SolitaireComponent solitairegame;

    void Start()
    {
        if (dropDown != null && solitairegame != null)
        {
            // The value is assigned before the listener is added, so restoring the saved value
            // does not trigger a reload.
            dropDown.value = PlayerPrefs.GetInt("cardset", 0);
            dropDown.onValueChanged.AddListener(ChangeCardSet);
        }
    }

    public void ChangeCardSet(int cardsetIndex = 0)
    {
        solitairegame.SaveGameState();
        PlayerPrefs.SetInt("cardset", cardsetIndex);
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }
}
