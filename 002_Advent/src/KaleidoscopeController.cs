/*
 * Drives a kaleidoscope shader through three material properties: segment count, twist and a
 * looping time value. Segment changes are tweened over 0.35 seconds, and Animating blocks further
 * changes until LensAnimationDone runs on completion. Twist builds up across drags: BankTwist
 * saves the current twist as a baseline, and SetNewTwist adds the current drag offset to it. The
 * twist reaches the material only while Dragging is set. With AutoPlay on, the time value rises by
 * 0.1 per second and wraps at 6.283, so one cycle takes about 63 seconds.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

public class KaleidoscopeController : MonoBehaviour
{
    public Material KaleidoscopeMat;

    public int MaxSegments = 12;
    int Segments = 5;
    public float Twist = 0.0f;
    private float OldTwist;
    private float Timer = 0;
    private bool Animating;

    public bool AutoPlay = true;
    public bool Dragging = false;

    public Image AddButton; //semi-transparent if disabled
    public Image RemoveButton; //semi-transparent if disabled
    public Image AutoPlayButton;
    public Sprite PlayButton;
    public Sprite PauseButton;
    public CanvasGroup InstructionsPop;

    public void Start()
    {
        KaleidoscopeMat.SetFloat("_Segments", (float)Segments);
        KaleidoscopeMat.SetFloat("_Twist", Twist);
        KaleidoscopeMat.SetFloat("_FakeTime", 0.0f);

        if (Segments == 3) {
            AddButton.color = new Color(1f, 1f, 1f, 1f);
            RemoveButton.color = new Color(1f, 1f, 1f, 0.5f);
        }

        InstructionsPop.alpha = 0;
    }

    // ADD
    public void AddLens()
    {
        if (Segments < MaxSegments && Animating == false)
        {
            Segments++;
            // Segments is updated at once, so the counter shows the target while the shader value
            // is still tweening toward it.
            KaleidoscopeMat.DOFloat((float)Segments, "_Segments", 0.35f).OnComplete(LensAnimationDone);
            Animating = true;
        }

        // Button colours are refreshed even when no change happened. Example: with MaxSegments 12
        // and Segments 11, one press gives 12 and dims Add to half alpha.
        if (Segments == MaxSegments) {
            AddButton.color = new Color(1f, 1f, 1f, 0.5f);
            RemoveButton.color = new Color(1f, 1f, 1f, 1f);
        } else {
            AddButton.color = new Color(1f, 1f, 1f, 1f);
            RemoveButton.color = new Color(1f, 1f, 1f, 1f);
        }
    }

    // REMOVE
    public void RemoveLens()
    {
        // Three is the lowest segment count allowed.
        if (Segments > 3 && Animating == false)
        {
            Segments--;
            KaleidoscopeMat.DOFloat((float)Segments, "_Segments", 0.35f).OnComplete(LensAnimationDone);
            Animating = true;
        }

        if (Segments == 3) {
            AddButton.color = new Color(1f, 1f, 1f, 1f);
            RemoveButton.color = new Color(1f, 1f, 1f, 0.5f);
        } else {
            AddButton.color = new Color(1f, 1f, 1f, 1f);
            RemoveButton.color = new Color(1f, 1f, 1f, 1f);
        }
    }

    // PLAY / PAUSE
    public void ToggleAutoPlay()
    {
        AutoPlay = !AutoPlay;
        if (AutoPlay == true) {
            AutoPlayButton.sprite = PauseButton;
        } else {
            AutoPlayButton.sprite = PlayButton;
        }
    }

    // CLICK & DRAG
    public void SetNewTwist(float NewTwist)
    {
        // Example: a banked twist of 1.0 plus a drag offset of 0.5 gives 1.5. A new drag then
        // starts from 1.5 after BankTwist.
        Twist = OldTwist + NewTwist;
    }

    public void BankTwist()
    {
        OldTwist = Twist;
    }

    public void Update()
    {
        if (Dragging == true)
        {
            KaleidoscopeMat.SetFloat("_Twist", Twist);
        }

        if (AutoPlay == true)
        {
            Timer += (0.1f * Time.deltaTime);
            // Subtracting rather than resetting keeps the overshoot, so the loop stays smooth at
            // the wrap.
            if (Timer > 6.283f)
            {
                Timer -= 6.283f;
            }
            KaleidoscopeMat.SetFloat("_FakeTime", Timer);
        }
    }

    public void LensAnimationDone()
    {
        Animating = false;
    }

    //instructions pop animation
    public void showInstructions() {
        InstructionsPop.DOFade(1, 0.8f);
    }

    public void hideInstructions() {
        // Stops any running fade-in first, so it cannot override the fade-out.
        InstructionsPop.DOKill();
        InstructionsPop.DOFade(0, 0.4f);
    }
}
