// Stand-in for the Spline component (SuperSplines): a path of straight pieces through its child points in order, parameter 0 to 1 by distance.
using UnityEngine;

public class Spline : MonoBehaviour
{
    /// <summary>Joins the last point back to the first.</summary>
    public bool autoClose;

    public float Length
    {
        get
        {
            float length = 0f;
            for (int i = 0; i < PieceCount; i++)
            {
                length += Vector3.Distance(Point(i).position, Point(i + 1).position);
            }
            return length;
        }
    }

    private int PieceCount
    {
        get { return transform.childCount < 2 ? 0 : (autoClose ? transform.childCount : transform.childCount - 1); }
    }

    private Transform Point(int index)
    {
        return transform.GetChild(index % transform.childCount);
    }

    /// <summary>
    /// The piece holding the point at param, and how far along it (0 to 1) that point lies.
    /// </summary>
    private int Locate(float param, out float along)
    {
        float distance = Mathf.Clamp01(param) * Length;
        int last = PieceCount - 1;
        for (int i = 0; i <= last; i++)
        {
            float piece = Vector3.Distance(Point(i).position, Point(i + 1).position);
            if (distance <= piece || i == last)
            {
                along = piece > 0f ? Mathf.Clamp01(distance / piece) : 0f;
                return i;
            }
            distance -= piece;
        }
        along = 0f;
        return 0;
    }

    public Vector3 GetPositionOnSpline(float param)
    {
        if (PieceCount == 0)
        {
            return transform.childCount == 1 ? Point(0).position : transform.position;
        }
        float along;
        int i = Locate(param, out along);
        return Vector3.Lerp(Point(i).position, Point(i + 1).position, along);
    }

    public Vector3 GetTangentToSpline(float param)
    {
        if (PieceCount == 0)
        {
            return transform.forward;
        }
        float along;
        int i = Locate(param, out along);
        return (Point(i + 1).position - Point(i).position).normalized;
    }

    /// <summary>
    /// The points' up directions, blended along the piece and turned square to the tangent.
    /// </summary>
    public Vector3 GetNormalToSpline(float param)
    {
        if (PieceCount == 0)
        {
            return transform.up;
        }
        float along;
        int i = Locate(param, out along);
        Vector3 tangent = (Point(i + 1).position - Point(i).position).normalized;
        Vector3 up = Vector3.Lerp(Point(i).up, Point(i + 1).up, along);
        return (up - Vector3.Dot(up, tangent) * tangent).normalized;
    }
}
