/*
 * Plays a chain of sprite animations on one animal while it is enabled. Enabling hides the cover
 * objects and starts a coroutine that runs the idle animation. It then follows each animation's
 * nextAnimation to either the idle or an optional animation, until an animation leads to None.
 * Each step runs as a nested coroutine, so the chain waits for it to finish. Disabling stops the
 * chain and leaves the first idle frame showing, and every animation used needs at least one
 * sprite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Advent.Builder.Tree
{
    public class TreeBuilderAnimal : MonoBehaviour
    {
        [SerializeField]
        private TreeBuilderAnim idleAnim = new TreeBuilderAnim();

        [SerializeField]
        private List<TreeBuilderAnim> optionalAnims = new List<TreeBuilderAnim>();

        [Header("References")]
        [SerializeField]
        private SpriteRenderer animalRenderer = default;

        [SerializeField]
        private List<GameObject> coversToDisable = new List<GameObject>();

        [Header("Properties")]
        [SerializeField]
        [Min(0.01f)]
        private float framesPerSecond = 24f;

        [SerializeField]
        [Min(0f)]
        private float minimumRandomDelay = 1f;

        [SerializeField]
        [Min(0f)]
        private float maximumRandomDelay = 3f;

        /// <summary>
        /// Handle of the running chain, kept so OnDisable can stop it. It is null when no chain is
        /// running.
        /// </summary>
        private Coroutine playbackCoroutine;

        private void OnEnable()
        {
            coversToDisable.ForEach(delegate (GameObject cover) { cover.SetActive(false); });
            playbackCoroutine = StartCoroutine(PlayAnimations());
        }

        private void OnDisable()
        {
            if (playbackCoroutine != null)
            {
                StopCoroutine(playbackCoroutine);
                playbackCoroutine = null;
            }

            // Resets to the first idle frame so the animal looks still while disabled. This
            // requires idleAnim to have at least one sprite.
            animalRenderer.sprite = idleAnim.sprites[0];
        }

        private IEnumerator PlayAnimations()
        {
            TreeBuilderAnim currentAnimation = idleAnim;

            while (currentAnimation != null)
            {
                yield return PlayAnimation(currentAnimation);
                currentAnimation = GetNextAnimation(currentAnimation);
            }

            playbackCoroutine = null;
        }

        private IEnumerator PlayAnimation(TreeBuilderAnim animation)
        {
            // At the default 24 frames per second, each frame shows for about 0.042 seconds.
            float frameDuration = 1f / framesPerSecond;

            // The first frame is shown before any delay, so the sprite from the previous animation
            // does not stay on screen during the wait.
            animalRenderer.sprite = animation.sprites[0];

            if (animation.randomDelayBefore)
            {
                yield return new WaitForSeconds(GetRandomDelay());
            }

            // A non-looping animation plays its frames once and ignores the loop counts.
            if (!animation.loop)
            {
                for (int frameIndex = 0; frameIndex < animation.sprites.Count; frameIndex++)
                {
                    animalRenderer.sprite = animation.sprites[frameIndex];
                    yield return new WaitForSeconds(frameDuration);
                }

                if (animation.randomDelayAfter)
                {
                    yield return new WaitForSeconds(GetRandomDelay());
                }

                yield break;
            }

            // A looping animation with no successor cycles forever, so the chain never moves past
            // it. The modulo wraps the frames: with 4 frames the order is 0, 1, 2, 3, 0 and so on.
            if (animation.nextAnimation == TreeBuilderAnim.NextAnimationType.None)
            {
                int idleFrameIndex = 0;

                while (true)
                {
                    animalRenderer.sprite = animation.sprites[idleFrameIndex];
                    idleFrameIndex = (idleFrameIndex + 1) % animation.sprites.Count;
                    yield return new WaitForSeconds(frameDuration);
                }
            }

            // The int overload of Random.Range excludes its upper bound, hence the +1. A minimum
            // of 1 and a maximum of 3 give 1, 2 or 3 passes.
            int loopCount = Random.Range(animation.minimumLoopCount, animation.maximumLoopCount + 1);

            for (int loopIndex = 0; loopIndex < loopCount; loopIndex++)
            {
                for (int frameIndex = 0; frameIndex < animation.sprites.Count; frameIndex++)
                {
                    animalRenderer.sprite = animation.sprites[frameIndex];
                    yield return new WaitForSeconds(frameDuration);
                }
            }

            if (animation.randomDelayAfter)
            {
                yield return new WaitForSeconds(GetRandomDelay());
            }
        }

        private TreeBuilderAnim GetNextAnimation(TreeBuilderAnim animation)
        {
            switch (animation.nextAnimation)
            {
                case TreeBuilderAnim.NextAnimationType.Idle:
                    return idleAnim;
                case TreeBuilderAnim.NextAnimationType.OptionalAnimation:
                    return optionalAnims[animation.optionalAnimationIndex];
                default:
                    // Returning null for None ends the while loop in PlayAnimations, leaving the
                    // last frame shown.
                    return null;
            }
        }

        private float GetRandomDelay()
        {
            // The float overload includes both bounds. OnValidate keeps the maximum at or above
            // the minimum.
            return Random.Range(minimumRandomDelay, maximumRandomDelay);
        }

        private void OnValidate()
        {
            if (maximumRandomDelay < minimumRandomDelay)
            {
                maximumRandomDelay = minimumRandomDelay;
            }

            // The idle and optional animations get the same loop-count clamps and index check.
            ValidateAnimation(idleAnim, "Idle");

            for (int animationIndex = 0; animationIndex < optionalAnims.Count; animationIndex++)
            {
                ValidateAnimation(optionalAnims[animationIndex], $"Optional animation {animationIndex}");
            }
        }

        private void ValidateAnimation(TreeBuilderAnim animation, string animationLabel)
        {
            if (animation.minimumLoopCount < 1)
            {
                animation.minimumLoopCount = 1;
            }

            if (animation.maximumLoopCount < animation.minimumLoopCount)
            {
                animation.maximumLoopCount = animation.minimumLoopCount;
            }

            // Only animations that use the index are checked. GetNextAnimation indexes
            // optionalAnims with this value directly, and a bad index here only logs a warning.
            if (animation.nextAnimation == TreeBuilderAnim.NextAnimationType.OptionalAnimation && animation.optionalAnimationIndex >= optionalAnims.Count)
            {
                Debug.LogWarning($"{animationLabel} on {name} references optional animation index {animation.optionalAnimationIndex}, but only {optionalAnims.Count} are configured.", this);
            }
        }
    }
}
