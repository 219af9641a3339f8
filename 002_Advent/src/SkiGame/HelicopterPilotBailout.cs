/*
 * Detaches a pilot object from this helicopter and lets it fall as a simple projectile with
 * gravity, per-axis damping and a swaying tilt. Once it drops below y -15, it is hidden and
 * parented back here.
 */
using UnityEngine;

namespace SkiGame
{
    public class HelicopterPilotBailout : MonoBehaviour
    {
        public GameObject pilot;
        public Vector3 launchSpeed;
        public Vector3 damping;
        public float gravity;
        public Vector2 driftRotation;
        public float rotAnimSpeed;
        private float rotAnimTimer;

        private Vector3 velocity;

        public void TriggerBailout()
        {
            ResetPilot();

            pilot.transform.SetParent(null);
            pilot.SetActive(true);
        }

        public void ResetPilot()
        {
            velocity = launchSpeed;
            pilot.transform.SetParent(transform);
            pilot.transform.localPosition = Vector3.zero;
            pilot.transform.rotation = Quaternion.identity;
            pilot.SetActive(false);
            rotAnimTimer = 0f;
        }

        public void Update()
        {
            //Do nothing if inactive
            if (!pilot.activeSelf)
                return;

            //Reset pilot position if below screen
            if (pilot.transform.position.y < -15f)
                ResetPilot();

            //Update velocity with gravity and damping
            velocity += gravity * Time.deltaTime * Vector3.down;
            // Damping removes a share of the x and y velocity each frame: damping.x of 2 on a 0.02
            // s frame cuts the x speed by 4%. Z is not damped.
            velocity -= new Vector3(
                velocity.x * damping.x * Time.deltaTime,
                velocity.y * damping.y * Time.deltaTime,
                0f);

            //Update position
            pilot.transform.position += velocity * Time.deltaTime;

            //Rotate the pilot
            rotAnimTimer += rotAnimSpeed * Time.deltaTime;
            // Sin plus 0.5 runs from -0.5 to 1.5 and the lerp is unclamped, so with driftRotation
            // (-10, 10) the tilt swings between -20 and 20 degrees.
            float rotZ = Mathf.LerpUnclamped(driftRotation.x, driftRotation.y, Mathf.Sin(rotAnimTimer) + 0.5f);
            pilot.transform.rotation = Quaternion.Euler(0f, 0f, rotZ);
        }
    }
}
