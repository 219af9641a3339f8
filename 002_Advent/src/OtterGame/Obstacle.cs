/*
 * OnOtterHit plays a sound for the obstacle's type, and subclasses such as Hole add their own
 * behaviour. While enabled, the obstacle follows GameManager's Santa hat event; during hat mode it
 * stops blocking the otter and fades its sprite.
 */
using UnityEngine;

namespace OtterGame
{
    public class Obstacle : MonoBehaviour, IOtterCollidable
    {
        public Color32 enabledColor = new Color32(255, 255, 255, 255);
        public Color32 disabledColor = new Color32(255, 255, 255, 100);

        public ObstacleType type;
        public ColliderType ColliderType => OtterGame.ColliderType.Obstacle;
        public Collider collider;
        public SpriteRenderer spriteRenderer;

        void OnEnable()
        {
            // Assumes GameManager.Instance is already set when this obstacle is enabled, as it is
            // when GameManager instantiates the level.
            GameManager.Instance.OnSantaHatUpdated += OnSantaHatUpdated;
        }

        private void OnDisable()
        {
            GameManager.Instance.OnSantaHatUpdated -= OnSantaHatUpdated;
        }

        public virtual void OnOtterHit(GameObject otter)
        {
            switch (type)
            {
                case ObstacleType.Slush:
                    SoundManager.Instance.PlayHitSlush();
                    break;
                case ObstacleType.Ice:
                    SoundManager.Instance.PlayHitIce();
                    break;
                case ObstacleType.Rock:
                    SoundManager.Instance.PlayHitRock();
                    break;
                case ObstacleType.Branch:
                    SoundManager.Instance.PlayHitBranch();
                    break;
                case ObstacleType.Wall:
                    SoundManager.Instance.PlayHitWall();
                    break;
                case ObstacleType.Hole:
                    SoundManager.Instance.PlayFallInHole();
                    break;
            }
        }

        /// <summary>
        /// Walls stay solid in hat mode. Holes turn their collider off so the otter passes without
        /// falling in. Other obstacles become triggers, which OtterCollisionHandler counts instead
        /// of treating as hits. The sprite uses disabledColor, alpha 100 of 255, while the mode is
        /// active.
        /// </summary>
        public void OnSantaHatUpdated(bool active) {
            if (type == ObstacleType.Wall) return;
            if (type == ObstacleType.Hole)
                collider.enabled = !active;
            else
                collider.isTrigger = active;

            spriteRenderer.color = !active ? enabledColor : disabledColor;
        }
    }
}
