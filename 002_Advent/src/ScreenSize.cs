/*
 * Measures the main camera's visible world height and width by doubling the world coordinates of
 * the viewport's top-right corner. This equals the full size only when the view is centered on
 * world zero.
 */
using UnityEngine;

public class ScreenSize
{
    public static float GetScreenToWorldHeight
    {
        get
        {
            Vector2 topRightCorner = new Vector2(1, 1);
            Vector2 edgeVector = Camera.main.ViewportToWorldPoint(topRightCorner);
            float screenHeight = edgeVector.y * 2;

            return screenHeight;
        }
    }

    public static float GetScreenToWorldWidth
    {
        get
        {
            Vector2 topRightCorner = new Vector2(1, 1);
            Vector2 edgeVector = Camera.main.ViewportToWorldPoint(topRightCorner);
            float screenWidth = edgeVector.x * 2;

            return screenWidth;
        }
    }
}
