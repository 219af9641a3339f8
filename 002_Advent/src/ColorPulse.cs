/*
 * Cycles the sprite renderers through a colour gradient every `time` seconds. While the tangram
 * puzzle reports solved, it eases the colour toward a second gradient sampled at the same phase. A
 * short countdown keeps the victory tint for half a second after solved stops being reported.
 */
using Advent.Tangrams;
using UnityEngine;

public class ColorPulse : MonoBehaviour
{
    public TangramPuzzleController tangramGame;
    public SpriteRenderer[] spriteRenderers;
    public float timer = 0;
    public float time = 2;
    public Gradient colors;
    public Gradient victoryColors;

    private float victoryDelay = 0.5f;
    private float victoryDelayTimer;
    private void Update()
    {
        // While solved, this reloads the 0.5 s countdown every frame, so the countdown only runs
        // down once solved is no longer reported.
        if (tangramGame.IsPuzzleSolved())
        {
            victoryDelayTimer = victoryDelay;
        }

        if(victoryDelayTimer > 0)
        {
            victoryDelayTimer -= Time.deltaTime;
        }


        // Wrapping keeps timer in [0, time), so timer / time is a 0–1 phase that both gradients
        // share.
        timer = (timer + Time.deltaTime) % time;

        Color col = colors.Evaluate(timer / time);
        Color victoryCol = victoryColors.Evaluate(timer / time);

        if(victoryDelayTimer <= 0)
        {
            victoryBlend = Mathf.Lerp(victoryBlend, 0, Time.deltaTime);
        }
        else
        {
            victoryBlend = Mathf.Lerp(victoryBlend, 1, Time.deltaTime * victoryBlendSpeed);
        }

        foreach (var v in spriteRenderers)
        {
            v.color = Color.Lerp(col, victoryCol, victoryBlend);
        }
    }

    public float victoryBlendSpeed = 1;
    float victoryBlend;
}
