/*
 * Drives one merge-game piece: its physics, animator triggers and tint tweens. Collisions carry
 * the game logic. The first hit fires onGamePieceFirstHit once, and touching a piece of the same
 * type marks both pieces for removal and hands the pair to combineFruit. A piece of type -1
 * matches any piece and borrows the other piece's exit clip. SetupGamePiece resets the per-piece
 * flags; Awake caches components, and Start begins a random blinking loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Rendering;

public class GamePiece : MonoBehaviour
{
    
    private int type;

    [SerializeField]
    private Color WarningColorTint = new Vector4(1,0,0,0.2f); //light red color

    [SerializeField]
    private Color DisabledColorTint = new Vector4(0.2f, 0.4f, 1.0f, 0.75f); //light blue color

    private Rigidbody2D myRigidbody;

    /// <summary>
    /// Raised with this piece and the other piece, once for each matching pair; the subscriber
    /// decides what the merge does.
    /// </summary>
    public System.Action<GamePiece, GamePiece> combineFruit;
    public System.Action onGamePieceFirstHit;

    private Animator animator;
    private SpriteRenderer spriteRenderer;
    /// <summary>
    /// The material whose _TintColor property the tint methods tween.
    /// </summary>
    private Material myMaterial;

    [HideInInspector]
    public bool toDestroy;

    [HideInInspector]
    public bool isCombined;

    private bool onGamePieceHitCalled;

    private bool isWarning;
    private bool isDisabled;

    public int Type
    {
        get
        {
            return type;
        }
    }

    public Rigidbody2D MyRigidbody
    {
        get
        {
            return myRigidbody;
        }
    }

    public Animator MyAnimatior
    {
        get
        {
            return animator;
        }
    }

    public SpriteRenderer MySpriteRenderer
    {
        get
        {
            return spriteRenderer;
        }
    }

    public bool Disabled
    {
        get
        {
            return isDisabled;
        }
    }


    public void SetupGamePiece(int pieceType, bool combined = false)
    {
        type = pieceType;
        onGamePieceHitCalled = false;
        isCombined = combined;
        isDisabled = false;
        isWarning = false;
    }

    private void Awake()
    {
        animator = GetComponent<Animator>();
        myRigidbody = GetComponent<Rigidbody2D>();

        myMaterial = GetComponent<SpriteRenderer>().material;
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(BlinkAnimationCoroutine());
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        // The flag makes the first-hit callback fire only once per setup, even when more
        // collisions follow; the tag is cleared at the same moment.
        if (onGamePieceFirstHit != null && !onGamePieceHitCalled)
        {
            onGamePieceHitCalled = true;
            gameObject.tag = "Untagged";

            onGamePieceFirstHit();
        }

        GamePiece otherPiece = collision.gameObject.GetComponent<GamePiece>();

        if (otherPiece)
        {
            var otherPieceType = otherPiece.Type;

            // Both pieces receive this event, and the toDestroy checks let only the first handler
            // that passes claim the pair. When only the other piece has type -1, this test fails
            // here and the combine comes from the other piece's handler.
            if (type == otherPieceType || type == -1)
            {
                if (!toDestroy && !otherPiece.toDestroy)
                {
                    toDestroy = true;
                    otherPiece.toDestroy = true;

                    if(type == -1) //santa piece
                    {
                        //animatior AnimatorOverrideController
                        string animationClip = string.Format("Piece{0}_Out", otherPiece.Type + 1);
                        var animController = animator.runtimeAnimatorController as AnimatorOverrideController;
                        // Puts the matched piece's clip in the Piece_Out slot of this piece's
                        // override controller, so its exit animation matches that piece;
                        // FindAnimation returns null when no clip has that name.
                        animController["Piece_Out"] = FindAnimation(otherPiece.animator, animationClip);

                        transform.GetChild(0).gameObject.SetActive(false);

                    }
                    if (combineFruit != null)
                    {
                        combineFruit(this, otherPiece);
                    }
                }
            }
        }

    }

    public void EnablePhysics()
    {
        myRigidbody.simulated = true;
        GetComponent<CircleCollider2D>().enabled = true;
    }

    public void DisablePhysics()
    {
        myRigidbody.simulated = false;
        GetComponent<CircleCollider2D>().enabled = false;
    }

    public void StartCombineAnimation()
    {
        animator.SetTrigger("Merge");
    }

    public virtual void StartCreatedAnimation()
    {
        animator.SetTrigger("Create");
    }

    public virtual void StartBlinkAnimation()
    {

        if (!animator)
        {
            return;
        }

        animator.SetTrigger("Blink");
    }

    public virtual void StartWarningAnimation()
    {
        if (!animator)
        {
            return;
        }

        // The flag stops repeated calls from setting the animator bool again.
        if (!isWarning)
        {
            isWarning = true;

            animator.SetBool("Warning", true);
        }
    }

    public virtual void EndWarningAnimation()
    {
        if (!animator)
        {
            return;
        }

        animator.SetBool("Warning", false);
        isWarning = false;
    }

    public void ApplyWarningTint()
    {
        Color clearShowColor = WarningColorTint;
        clearShowColor.a = 0;

        // Fades in from alpha 0 over 0.25 s; four yoyo loops give two pulses lasting 1 s in total
        // and end back at clear.
        myMaterial.DOColor(WarningColorTint, "_TintColor", 0.25f).From(clearShowColor).SetLoops(4, LoopType.Yoyo);

    }

    public void ApplyDisabledTint()
    {
        // isDisabled is set at once, before the 0.5 s fade-in finishes.
        isDisabled = true;
        Color clearShowColor = DisabledColorTint;
        clearShowColor.a = 0;

        myMaterial.DOColor(DisabledColorTint, "_TintColor", 0.5f).From(clearShowColor);
    }

    public void AnimateRemoveTint()
    {
        isDisabled = false;
        // Fades from the full disabled tint to clear, whatever tint is currently showing.
        myMaterial.DOColor(Color.clear, "_TintColor", 0.5f).From(DisabledColorTint);

    }

    public AnimationClip FindAnimation(Animator animator, string name)
    {
        foreach (var clip in animator.runtimeAnimatorController.animationClips)
        {
            if (clip.name == name)
                return clip;
        }
        return null;
    }

    private IEnumerator BlinkAnimationCoroutine()
    {
        while(true)
        {
            yield return new WaitForSeconds(1.0f);
            // Integer Range excludes 26, so each one-second check has a 1 in 26 chance to blink.
            var blinkRoll = Random.Range(0, 26);
            if(blinkRoll == 0)
            {
                //blink
                StartBlinkAnimation();
            }
        }
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
    }
}
