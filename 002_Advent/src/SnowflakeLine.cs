using Advent.Core;
using UnityEngine;
using Vectrosity;
using System.Collections.Generic;

/// <summary>
/// One drawn stroke in one wedge; the drawer creates one per wedge and moves them together through
/// their mouse proxies.
/// </summary>
public class SnowflakeLine : MonoBehaviour
{
    public VectorLine line;
    /// <summary>
    /// Index of the live, moving end point in points3; the point before it is the last committed
    /// one.
    /// </summary>
    public int currentPoint;
    public GameObject mouseLocationProxy;

    private List<Vector3> points = new List<Vector3>();

    private Vector3 point0 = Vector3.zero; // starting line point location

    public bool lineStarted;
    private Vector3 start;
    public void Setup(GameObject canvas, Vector3 startPoint, float lineWidth, Transform canvasWedgeParent, Texture2D customTex, float textureScale)
    {
        // Width is tripled for live strokes, and the tripled value is what gets saved, so reloaded
        // lines (not re-tripled) keep the same size.
        line = new VectorLine("Line", points, lineWidth * 3, LineType.Continuous, Joins.Weld);
        line.endCap = "RoundCapOneEnd";
        line.SetCanvas(canvas);
        line.rectTransform.SetParent(canvasWedgeParent);
        if (customTex)
        {
            line.texture = customTex;
            line.textureScale = textureScale;
        }
        start = startPoint;
        currentPoint = 1;
        lineStarted = true;
    }

    public void IncrementCurrentPoint()
    {
        // Clamps a stale index back into range after points were removed; at Count exactly, the
        // indexer below still throws.
        if (currentPoint > line.points3.Count)
        {
            currentPoint = line.points3.Count - 1;
        }
        if (currentPoint < 0)
        {
            return;
        }
        Vector3 point = line.points3[currentPoint];

        // Only x and y follow the proxy; z stays from the existing point.
        point.x = mouseLocationProxy.transform.position.x;
        point.y = mouseLocationProxy.transform.position.y;

        // if the proposed point is the same as the current last point, ignore this request (needed to restore the line visibility when making large movements across the canvas quickly)
        if (point == line.points3[currentPoint - 1])
        {
            Debug.Log("Skipping redundant point.");
            line.Draw(); // this redraw fixes the line visibility issue mentioned above. So call DRAW here.
            return;
        }
        else
        {
            // Appending copies the live end point as a fixed vertex, and the index moves to the
            // new copy, which becomes the live end.
            line.points3.Add(point);
            currentPoint++;
        }

        line.Draw();
    }

    private void Update()
    {
        if (!lineStarted)
        {
            return;
        }

        // The first frame after Setup fills the empty list with two copies of the start point.
        if (line.points3.Count == 0)
        {
            InitializePoints();
        }

        if (currentPoint > line.points3.Count)
        {
            currentPoint = line.points3.Count - 1;
        }
        if (currentPoint < 0)
        {
            return;
        }
        Vector3 point = line.points3[currentPoint];

        point.x = mouseLocationProxy.transform.position.x;
        point.y = mouseLocationProxy.transform.position.y;
        if (!lineStarted)
        {
            return;
        }

        // if the proposed point is the same as the current last point, ignore this request (needed to restore the line visibility when making large movements across the canvas quickly)
        if (point == line.points3[currentPoint - 1])
        {
            return;
        }

        // Outside freehand mode only this one end point moves, which gives a straight line from
        // the start.
        line.points3[currentPoint] = point;

        line.Draw();
    }

    private void InitializePoints()
    {
        points = new List<Vector3>();
        // add two points that are both the starting point. we'll update the second one on the fly. having an extra starting point helps with a minor bug.
        points.Add(start);
        points.Add(start);
        line.points3 = points;
        currentPoint = 1;
    }

    public void CreateLineFromData(SnowflakeLineObject obj, Transform canvasWedgeParent, Texture2D customTex, float textureScale)
    {
        List<Vector3> vecPoints = new List<Vector3>();
        foreach (SnowflakePoint point in obj.points)
        {
            vecPoints.Add(new Vector3(point.x, point.y, point.z));
        }
        // Width is used as stored, without the tripling that Setup applies.
        line = new VectorLine("Line", vecPoints, obj.lineWidth, LineType.Continuous, Joins.Weld);
        line.endCap = "RoundCap";
        line.rectTransform.SetParent(canvasWedgeParent);
        if (customTex)
        {
            line.texture = customTex;
            line.textureScale = textureScale;
        }
        //Set mesh positions
        line.Draw();
    }

    private void OnDestroy()
    {
        // The VectorLine owns its own mesh object, so it is released with this component.
        VectorLine.Destroy(ref line);
    }

    internal void EndLine(float minimumTerminalDistance)
    {
        try
        {
            var distance = 0f;

            // Drops the last vertex when it sits closer than the minimum to the one before it; a
            // line of two points is never trimmed, so it stays a line.
            if (minimumTerminalDistance > 0 && line.points3.Count > 2)
            {
                var furthestIndex = line.points3.Count - 1;
                var nextIndex = furthestIndex - 1;

                distance = Vector3.Distance(line.points3[furthestIndex], line.points3[nextIndex]);

                if (distance < minimumTerminalDistance)
                {
                    line.points3.RemoveAt(furthestIndex);
                    currentPoint = line.points3.Count - 1;
                }
            }

            // Both ends are capped once drawing stops; while drawing only the front cap shows.
            line.endCap = "RoundCap";

            line.Draw();
        }
        catch { }
    }
}
