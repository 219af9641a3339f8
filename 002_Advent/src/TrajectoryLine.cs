/*
 * Draws an aiming line as a two-point LineRenderer, with a tip sprite at the end turned along the
 * line; EndLine hides both.
 */
using UnityEngine;

public class TrajectoryLine : MonoBehaviour
{
    public LineRenderer lr;
    public SpriteRenderer tip;

    void Awake()
    {
        lr = GetComponent<LineRenderer>();
    }

    public void RenderLine(Vector3 startPoint, Vector3 endPoint)
    {
        lr.positionCount = 2;
        Vector3[] points = new Vector3[2];
        points[0] = startPoint;
        points[1] = endPoint;

        lr.SetPositions(points); 
        
        if(!tip.gameObject.activeSelf)
        {
            tip.gameObject.SetActive(true);
        }

        Vector3 direction = (endPoint - startPoint).normalized;
        // The tip's z is fixed at -1, whatever the end point's z is.
        tip.transform.position = new Vector3(endPoint.x, endPoint.y, -1.0f);
        // The angle is in degrees from the x axis: from (0,0) to (1,1) it is 45, and equal points
        // give 0.
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        tip.transform.rotation = Quaternion.Euler(0, 0, angle);
    }

    public void EndLine()
    {
        tip.gameObject.SetActive(false);
        // With zero positions, nothing is drawn until RenderLine runs again.
        lr.positionCount = 0;
    }
}
