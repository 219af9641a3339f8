/*
 * Flip-book animation for a SpriteRenderer. It waits a random start delay, plays the frames once
 * at frameRate, then waits a random loop delay before replaying from frame 0. Update steps through
 * these three phases using isAnimating and isLoopDelay, and nothing plays while frames is empty.
 */
using UnityEngine;

public class SpriteAnimator : MonoBehaviour
{
    public Sprite[] frames;
    public float frameRate = 10f;

    [Header("Random Start Delay")]
    public float minStartDelay;
    public float maxStartDelay;

    [Header("Random Delay Between Loops")]
    public float minLoopDelay;
    public float maxLoopDelay;

    private SpriteRenderer spriteRenderer;
    private int currentFrame = 0;
    private float frameTimer = 0f;
    private float startDelay;
    private bool isAnimating = false;
    private bool isLoopDelay = false;
    private float loopDelayTimer;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        startDelay = Random.Range(minStartDelay, maxStartDelay);

    }

    void Update()
    {
        // Only start the animation after the random start delay
        if (!isAnimating)
        {
            
            startDelay -= Time.deltaTime;
            if (startDelay <= 0f)
            {
                isAnimating = true;
                startDelay = 0f;
            }
            else
            {
                return;
            }
        }

        if (frames.Length == 0)
            return;

        // Handle delay between loops
        if (isLoopDelay)
        {
            loopDelayTimer -= Time.deltaTime;
            if (loopDelayTimer <= 0f)
            {
                isLoopDelay = false;
                currentFrame = 0; // Reset for the new loop
            }
            else
            {
                return;
            }
        }

        // Animate frames
        frameTimer += Time.deltaTime;
        // At most one frame advances per Update, even if several intervals have passed.
        // Subtracting the interval keeps the remainder: at 10 fps with 0.15 s accumulated, 0.05 s
        // carries over.
        if (frameTimer >= 1f / frameRate)
        {
            spriteRenderer.sprite = frames[currentFrame];
            currentFrame++;
            frameTimer -= 1f / frameRate;

            // Loop complete
            if (currentFrame >= frames.Length)
            {
                // The last frame stays on screen through the delay, and currentFrame resets only
                // when the delay ends.
                isLoopDelay = true;
                loopDelayTimer = Random.Range(minLoopDelay, maxLoopDelay);
            }
        }
    }
}
