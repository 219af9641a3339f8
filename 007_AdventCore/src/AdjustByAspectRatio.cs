/*
 * Base for components that call Adjust with width divided by height. It runs once in Awake and,
 * when updateIfScreenResolutionChanges is set, again whenever Update sees the screen size differ
 * from the stored one.
 */
using UnityEngine;

namespace Advent.Core
{
    public abstract class AdjustByAspectRatio : MonoBehaviour
    {
        [SerializeField] protected bool updateIfScreenResolutionChanges;
        Vector2Int storedResolution;

        abstract protected void Adjust(float aspectRatio);

        protected virtual void Awake()
        {
            storedResolution = new Vector2Int(Screen.width, Screen.height);
            Adjust((float)Screen.width / (float)Screen.height);
        }

        protected virtual void Update() 
        {
            if (updateIfScreenResolutionChanges) 
            {
                if (storedResolution.x != Screen.width || storedResolution.y != Screen.height)
                {
                    Adjust((float)Screen.width / (float)Screen.height);
                    // Storing the new size makes later frames skip Adjust until the size changes
                    // again.
                    storedResolution = new Vector2Int(Screen.width, Screen.height);
                }
            }
        }
    }
}
