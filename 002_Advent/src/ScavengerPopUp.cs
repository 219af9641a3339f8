/*
 * Fades a popup in over 0.8 s, holds it for 4 s and fades it out over 0.8 s. The sequence is built
 * once, paused and kept alive, so that UpdateText can set the text, fire the checkmark's
 * Transition trigger and restart it for every find.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;

public class ScavengerPopUp : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI myText;
    public CanvasGroup myCanvasGroup;
    private Sequence PopUpSequence;
    public Animator Checkmark;

    public void Start()
    {
        myCanvasGroup.alpha = 0;
        PopUpSequence = DOTween.Sequence();
        PopUpSequence.Append(myCanvasGroup.DOFade(1, 0.8f).From(0, true, false)).AppendInterval(4).Append(myCanvasGroup.DOFade(0, 0.8f));
        PopUpSequence.Pause();
        PopUpSequence.SetAutoKill(false);
    }

    public void UpdateText(string myString)
    {
        myText.text = myString;
        Checkmark.SetTrigger("Transition");
        PopUpSequence.Restart();
    }

    private void OnDestroy()
    {
        PopUpSequence.Kill();
    }
}
