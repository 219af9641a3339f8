/*
 * Spreads the target's children evenly along a centred line on the x or y axis, then moves each
 * one back and forth along it, bouncing at both ends. A per-child direction array, which
 * InitDirections keeps matched to the child count, stores +1 or -1. Awake and OnValidate rebuild
 * the array and lay out the children again, so inspector edits show at once. Update moves the
 * children in local space and sets their other axis to 0.
 */
using UnityEngine;

public class LineMarcher : MonoBehaviour
{
    [Header("Layout")]
    [SerializeField] private Transform target;
    [SerializeField, Min(0f)] private float lineLength = 5f;
    [SerializeField] private bool vertical = false;

    [Header("Movement")]
    [SerializeField] private float moveSpeed = 1f;

    /// <summary>
    /// One entry per child of target, holding +1 or -1.
    /// </summary>
    private float[] directions;

    private void Reset()
    {
        target = transform;
    }

    private void Awake()
    {
        if (target == null)
        {
            target = transform;
        }

        InitDirections();
        ArrangeChildren();
    }

    private void OnValidate()
    {
        if (target == null)
        {
            target = transform;
        }

        InitDirections();
        ArrangeChildren();
    }

    private void InitDirections()
    {
        int count = target != null ? target.childCount : 0;

        // A new array starts as zeros, which the loop turns into +1; an array of the right length
        // keeps its existing signs.
        if (directions == null || directions.Length != count)
        {
            directions = new float[count];
        }

        for (int i = 0; i < count; i++)
        {
            if (directions[i] == 0f)
            {
                directions[i] = 1f;
            }
        }
    }

    private void Update()
    {
        if (target == null)
        {
            return;
        }

        int count = target.childCount;
        if (count == 0)
        {
            return;
        }

        float half = lineLength * 0.5f;
        // Distance in local units for this frame; moveSpeed is in units per second.
        float step = moveSpeed * Time.deltaTime;

        for (int i = 0; i < count; i++)
        {
            Transform child = target.GetChild(i);
            Vector3 pos = child.localPosition;

            float axisValue = vertical ? pos.y : pos.x;
            axisValue += step * directions[i];

            // Crossing an end clamps the child to it and flips its direction: with half 2.5, x at
            // 2.48 and a step of 0.05, x becomes 2.5 and the child heads back.
            if (axisValue >= half)
            {
                axisValue = half;
                directions[i] *= -1f;
            }
            else if (axisValue <= -half)
            {
                axisValue = -half;
                directions[i] *= -1f;
            }

            if (vertical)
            {
                child.localPosition = new Vector3(0f, axisValue, pos.z);
            }
            else
            {
                child.localPosition = new Vector3(axisValue, 0f, pos.z);
            }
        }
    }

    private void ArrangeChildren()
    {
        if (target == null)
        {
            return;
        }

        int count = target.childCount;
        if (count == 0)
        {
            return;
        }

        float half = lineLength * 0.5f;

        for (int i = 0; i < count; i++)
        {
            Transform child = target.GetChild(i);

            // Children are spaced evenly across the full length: length 5 with 3 children gives
            // -2.5, 0 and 2.5, and a single child sits at the centre.
            float t = count == 1 ? 0.5f : (float)i / (count - 1);
            float value = Mathf.Lerp(-half, half, t);

            if (vertical)
            {
                child.localPosition = new Vector3(0f, value, child.localPosition.z);
            }
            else
            {
                child.localPosition = new Vector3(value, 0f, child.localPosition.z);
            }
        }
    }
}
