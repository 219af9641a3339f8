/*
 * Turns left clicks into player actions. Before the game starts, a click starts it. Afterwards, a
 * click limited by a cooldown raycasts into the scene. It either shatters an incoming enemy
 * snowball or throws a new snowball along a parabolic arc to the clicked point. Clicks over UI and
 * any click while paused are ignored, and each throw is reported to the game manager, which
 * broadcasts it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Advent.Games.SnowballFight
{
    public class InteractionManager : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private GameObject snowballPrefab;
        [SerializeField] private Transform player;

        [Header("Tweakables")]
        [SerializeField] private float snowballThrowCooldown = 0.4f;
        [SerializeField] private float throwDuration = 1f;
        [SerializeField] private float arcHeight = 2f;

        [Header("Properties")]
        [SerializeField] private Camera cam;

        private float nextThrowTime;
        [SerializeField] private LayerMask targetLayers;

        void Awake() => cam = Camera.main;

        void Update()
        {
            if (SnowballFightManager.Instance.IsPaused)
                return;

            if (IsPointerOverUIObject()) return;

            if (Input.GetMouseButtonDown(0) && SnowballFightManager.Instance.GameStarted)
            {
                // The cooldown is stamped before the raycast, so a click that hits nothing still
                // uses it: a click at 5.0 s with a 0.4 s cooldown blocks clicks until 5.4 s.
                if (Time.time < nextThrowTime) return;
                nextThrowTime = Time.time + snowballThrowCooldown;

                // Ray from mouse into world
                Ray ray = cam.ScreenPointToRay(Input.mousePosition);

                // Only colliders on targetLayers within 100 units count; a click that finds
                // nothing in those layers throws nothing.
                if (Physics.Raycast(ray, out RaycastHit hit, 100f, targetLayers))
                {

                    if (hit.transform.TryGetComponent(out SnowballEnemy snowballEnemy))
                    {
                        snowballEnemy.Shatter();
                        SnowballFightManager.Instance.BlockedSnowball(snowballEnemy);
                        Destroy(snowballEnemy.gameObject);
                    }
                    else
                    {
                        Vector3 clickPoint = hit.point;
                        clickPoint.z = hit.transform.position.z; // Make it hit at the same z-depth as the targets
                        ThrowSnowball(player.transform.position, clickPoint);
                    }
                }
            }
            else
            {
                // The click that starts the game does not throw.
                if (Input.GetMouseButtonDown(0))
                {
                    SnowballFightManager.Instance.StartGame();
                }
            }
        }

        private void OnDestroy()
        {
            // Snowballs still in flight stop where they are, since their arc coroutines run on
            // this component.
            StopAllCoroutines();
        }

        void ThrowSnowball(Vector3 start, Vector3 end)
        {
            GameObject ball = Instantiate(snowballPrefab, start, Quaternion.identity);
            StartCoroutine(AnimateSnowball(ball.transform, start, end));

            SnowballFightManager.Instance.SnowballThrown(ball);
        }

        IEnumerator AnimateSnowball(Transform ball, Vector3 start, Vector3 end)
        {
            float time = 0f;

            while (time < throwDuration)
            {

                // Stops once the ball object has been destroyed elsewhere.
                if (!ball)
                    yield break;

                float t = time / throwDuration;
                Vector3 pos = Vector3.Lerp(start, end, t);

                // Arc (parabola)
                float height = 4 * arcHeight * t * (1f - t);
                // The arc term 4·h·t·(1−t) is 0 at both ends and peaks at arcHeight when t = 0.5:
                // with arcHeight 2, 4·2·0.5·0.5 = 2 units above the straight line.
                pos.y += height;

                ball.position = pos;

                // Time.deltaTime is scaled, so a pause (timeScale 0) freezes the arc in place.
                time += Time.deltaTime;
                yield return null;
            }

            if (ball)
                ball.position = end; // Snap to end
        }

        /// <summary>
        /// True when the event system's raycasters report anything under the mouse; without an
        /// EventSystem nothing counts as UI.
        /// </summary>
        bool IsPointerOverUIObject()
        {

            if (EventSystem.current == null)
                return false;

            PointerEventData eventData = new PointerEventData(EventSystem.current)
            {
                position = Input.mousePosition
            };

            var results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, results);
            return results.Count > 0;
        }
    }
}
