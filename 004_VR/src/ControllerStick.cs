/*
 * Builds a tapered tube mesh along a polyline supplied by an IStickDrawer found on this object or
 * a parent. LateUpdate hides the renderer while the drawer reports itself invalid; otherwise it
 * rebuilds the mesh only when the key points differ from the last copy it kept. Each center point
 * gets a ring of circlePointCount vertices, and adjacent rings are stitched into quads. UVs tile
 * for the first tileDistance meters and stretch over the rest.
 */
using System.Collections.Generic;
using UnityEngine;

// Provides a stick that connects to a game objects position
public class ControllerStick : MonoBehaviour
{

    public float startWidth = 0.1f;
    public float endWidth = 0.05f;
    public int circlePointCount = 10;
    [Tooltip("first tileUV uv will tile directly, rest part will stretch")]
    [Range(0, 1)]
    public float tileUV = 0.1f;
    [Tooltip("less than tileDistance (meters) point will use tileUV")]
    public float tileDistance = 0.3f;

    public bool useLocalPos = true;

    /// <summary>
    /// Vertex, UV and index buffers are reused between rebuilds and reallocated only when the point
    /// count or ring size changes.
    /// </summary>
    Vector3[] vertices;
    Vector2[] uvs;
    int[] triangles;

    Mesh stickMesh;

    List<Vector3> lastKeyPoints;

    IStickDrawer stickDrawer;

    void Start()
    {
        stickDrawer = GetComponentInParent<IStickDrawer>();
        stickMesh = new Mesh();
        stickMesh.name = "StickMesh";
        GetComponent<MeshFilter>().mesh = stickMesh;
    }

    void LateUpdate()
    {
        // With no drawer found, the renderer keeps whatever state it had and no mesh is built.
        if (stickDrawer == null)
            return;
        if (!stickDrawer.IsValid())
        {
            GetComponent<Renderer>().enabled = false;
            return;
        }
        GetComponent<Renderer>().enabled = true;
        List<Vector3> keyPoints = stickDrawer.GetKeyPoints();
        // Fewer than two points cannot form a segment, so the previous mesh is kept.
        if (keyPoints != null && keyPoints.Count >= 2 && checkKeyPointsChanged(lastKeyPoints, keyPoints))
        {
            UpdateMesh(keyPoints);
            // Keeps a copy rather than the drawer's list, because checkKeyPointsChanged treats the
            // same reference as unchanged and would miss in-place edits.
            lastKeyPoints = new List<Vector3>(keyPoints);
        }
    }

    /// <summary>
    /// Compares element by element using Vector3's approximate ==; a null previous list, as on the
    /// first frame, counts as changed.
    /// </summary>
    bool checkKeyPointsChanged(List<Vector3> a, List<Vector3> b)
    {
        if (a == b)
            return false;

        if (a == null || b == null)
            return true;

        if (a.Count != b.Count)
            return true;

        for (int i = 0; i < a.Count; ++i)
        {
            if (a[i] != b[i])
                return true;
        }

        return false;
    }

    /// <summary>
    /// Returns a fixed four-point bent line that goes up a diagonal, then up Y, then along Z.
    /// </summary>
    List<Vector3> TestCenterLine()
    {
        List<Vector3> p = new List<Vector3>();
        p.Add(new Vector3(0.0f, 0.0f, 0.0f));
        p.Add(new Vector3(1.0f, 1.0f, 0.0f));
        p.Add(new Vector3(1.0f, 2.0f, 0.0f));
        p.Add(new Vector3(1.0f, 2.0f, 1.0f));
        return p;
    }

    void UpdateMesh(List<Vector3> centerPoints)
    {

        // Total length is estimated as the first segment's length times the segment count, which
        // matches only evenly spaced points; for 4 points with a first segment of 0.1, it is 0.3.
        CalculateMeshs(centerPoints, Vector3.Distance(centerPoints[0], centerPoints[1]) * (centerPoints.Count - 1));
        // Clearing first lets the new vertex array be assigned even when it is shorter than the
        // indices the old triangles referenced.
        stickMesh.Clear();
        stickMesh.vertices = vertices;
        stickMesh.uv = uvs;
        stickMesh.triangles = triangles;
        stickMesh.RecalculateNormals();
        stickMesh.RecalculateTangents();
    }

    Vector2 CalculateUV(int currCount, int elementsCount, int angleCount, int circleCount, float totalDistance)
    {
        Vector2 vec = new Vector2(0, 0);
        // Out-of-range indices, or a tileUV outside (0, 1], yield (0, 0).
        if (currCount > elementsCount || angleCount > circleCount || tileUV > 1 || tileUV <= 0)
        {
            return vec;
        }
        // u runs along the stick and v around the ring; since callers pass pointCount as
        // elementsCount, the last ring gets (n-1)/n rather than 1.
        float u = (float)currCount / (float)elementsCount;
        float v = (float)angleCount / (float)circleCount;
        vec.Set(u, v);

        if (totalDistance > 0)
        {
            // uv2 is the share of the stick length that tiles directly, capped at 1; that part
            // maps to [0, tileUV] and the rest stretches over [tileUV, 1]. With tileDistance 0.3
            // and a length of 1.2, uv2 is 0.25, u = 0.125 gives 0.05, and u = 0.625 gives 0.1 +
            // 0.5 * 0.9 = 0.55.
            float uv2 = Mathf.Min(tileDistance / totalDistance, 1);
            if (u <= uv2)
            {
                vec.Set((u / uv2) * tileUV, (float)angleCount / circlePointCount);
            }
            else
            {
                float d = (u - uv2) / (1 - uv2);
                float uv = d * (1 - tileUV) + tileUV;
                vec.Set(uv, (float)angleCount / circlePointCount);
            }
        }
        return vec;
    }

    void CalculateMeshs(List<Vector3> centerLine, float currDistance = 0)
    {
        if (centerLine != null && centerLine.Count >= 2)
        {
            // World position of this object, subtracted from each vertex when useLocalPos is
            // false.
            Vector3 controllerPos = this.gameObject.transform.position;

            //给顶点，UV和三角形赋值
            int pointCount = centerLine.Count;//中心点个数
            int vCount = pointCount * circlePointCount;
            if (vertices == null || vertices.Length != vCount)
                vertices = new Vector3[vCount];
            if (uvs == null || uvs.Length != vCount)
                uvs = new Vector2[vCount];
            // Each quad between adjacent rings takes two triangles, or 6 indices. For example, 4
            // points give 3 * 10 * 6 = 180.
            int trangleIndicesCount = (pointCount - 1) * circlePointCount * 6;
            if (triangles == null || triangles.Length != trangleIndicesCount)
                triangles = new int[trangleIndicesCount];

            //给顶点和UV赋值
            int count = 0;
            for (int i = 0; i < pointCount; i++)
            {
                // Width steps by (endWidth - startWidth) / pointCount, so the last ring stops one
                // step short of endWidth; with 4 points going from 0.1 to 0.05, the widths are
                // 0.1, 0.0875, 0.075 and 0.0625.
                float subWidth = (endWidth - startWidth) / pointCount;
                float currWidth = startWidth + i * subWidth;
                Vector3 forwardPoint = new Vector3();
                // End points take the direction of their only segment, while inner points add the
                // incoming and outgoing directions so the ring tilts halfway between them.
                if (i == 0)
                {
                    forwardPoint = Vector3.Normalize(centerLine[i + 1] - centerLine[i]);
                }
                else if (i == pointCount - 1)
                {
                    forwardPoint = Vector3.Normalize(centerLine[i] - centerLine[i - 1]);
                }
                else
                {
                    forwardPoint = Vector3.Normalize((centerLine[i] - centerLine[i - 1]) + (centerLine[i + 1] - centerLine[i]));
                }
                for (int j = 0; j < circlePointCount; j++)
                {
                    float rad = j * 2 * Mathf.PI / circlePointCount - Mathf.PI;//以正前方为0度开始旋转，可以用来做左手模式
                    // Builds a ring point in the XY plane, with j = 0 at (0, -width, 0); the ring
                    // is then rotated from +Z onto the stick direction and moved to the center
                    // point.
                    float xx = currWidth * Mathf.Sin(rad);
                    float yy = currWidth * Mathf.Cos(rad);
                    float zz = 0;
                    Vector3 angleDirection = new Vector3(xx, yy, zz);
                    angleDirection = Quaternion.FromToRotation(Vector3.forward, forwardPoint) * angleDirection + centerLine[i];
                    angleDirection = angleDirection - (useLocalPos ? Vector3.zero : controllerPos);
                    vertices[count] = angleDirection;

                    uvs[count] = CalculateUV(i, pointCount, j, circlePointCount, currDistance);
                    count++;
                }
            }

            //给三角形赋值
            count = 0;
            for (int i = 0; i < pointCount - 1; i++)
            {
                for (int j = 0; j < circlePointCount; j++)
                {
                    // Two triangles per quad between ring i and ring i + 1; the modulo wraps the
                    // last column back to column 0 to close the tube. For example, with 10 points
                    // per ring, i = 0 and j = 9 give 9, 19, 0 and 0, 19, 10.
                    triangles[count] = i * circlePointCount + j;
                    count++;
                    triangles[count] = (i + 1) * circlePointCount + j;
                    count++;
                    triangles[count] = i * circlePointCount + (j + 1) % circlePointCount;
                    count++;
                    triangles[count] = i * circlePointCount + (j + 1) % circlePointCount;
                    count++;
                    triangles[count] = (i + 1) * circlePointCount + j;
                    count++;
                    triangles[count] = (i + 1) * circlePointCount + (j + 1) % circlePointCount;
                    count++;
                }
            }
        }
    }
    void OnDestroy()
    {
        // A Mesh created with new is not freed along with the GameObject, so it is destroyed here.
        Destroy(stickMesh);
        stickMesh = null;
    }
}
