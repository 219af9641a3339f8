/*
 * Lays out the target's children evenly on a circle of the given radius, and spins the target
 * about z at rotationSpeed degrees per second while playing. Layout runs in Awake, Start and
 * OnValidate. Reset points target at this object when the component is added.
 */
using UnityEngine;

public class RotateObjectsInCircle : MonoBehaviour
{
    [Header("Rotation")]
    [SerializeField] private Transform target;
    [SerializeField] private float rotationSpeed = 90f;

    [Header("Circle Layout")]
    [SerializeField] private float radius = 2f;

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

        ArrangeChildren();
    }

    private void Start()
    {
        ArrangeChildren();
    }

    private void OnValidate()
    {
        if (target == null)
        {
            target = transform;
        }

        ArrangeChildren();
    }

    private void Update()
    {
        if (target == null)
        {
            return;
        }

        if (Application.isPlaying)
        {
            // Rotating the parent turns the whole ring, while the children keep their local
            // positions.
            target.Rotate(0f, 0f, rotationSpeed * Time.deltaTime);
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

        for (int i = 0; i < count; i++)
        {
            Transform child = target.GetChild(i);

            // The angle step is 360/count degrees: 4 children at radius 2 land at (2,0), (0,2),
            // (-2,0) and (0,-2).
            float angle = 360f / count * i * Mathf.Deg2Rad;
            Vector3 localPos = new Vector3(
                Mathf.Cos(angle) * radius,
                Mathf.Sin(angle) * radius,
                child.localPosition.z
            );

            child.localPosition = localPos;
        }
    }
}
