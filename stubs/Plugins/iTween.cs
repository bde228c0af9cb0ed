// Stands in for the iTween plug-in: MoveTo with an argument hash ("path" or "position", "speed" or "time", "easetype",
// "orienttopath", "looptype"), moving the object along the path on the engine's frame clock.
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInQuad, easeOutQuad, easeInOutQuad }

    public enum LoopType { none, loop, pingPong }

    Vector3[] points;
    float length, time, elapsed;
    bool orient;
    Ease ease;
    LoopType loop;

    // The object runs from where it stands through the path's points; "looptype" may be a LoopType, its name or its number.
    public static void MoveTo(GameObject target, Hashtable args)
    {
        var it = target.AddComponent<iTween>();
        var path = args["path"] as Vector3[] ?? new[] { args["position"] is Vector3 v ? v : target.transform.position };
        it.points = new Vector3[path.Length + 1];
        it.points[0] = target.transform.position;
        path.CopyTo(it.points, 1);
        for (int i = 1; i < it.points.Length; i++) it.length += Vector3.Distance(it.points[i - 1], it.points[i]);
        it.time = args.ContainsKey("speed") ? it.length / Convert.ToSingle(args["speed"]) : args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        it.ease = args["easetype"] is EaseType e && e != EaseType.linear ? Ease.InQuad + (int)e - 1 : Ease.Linear;
        it.orient = args["orienttopath"] is bool b && b;
        if (args["looptype"] != null && Enum.TryParse(typeof(LoopType), args["looptype"].ToString(), true, out var l)) it.loop = (LoopType)l;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float x = time > 0f ? elapsed / time : 1f;
        if (loop == LoopType.loop) x %= 1f;
        else if (loop == LoopType.pingPong) x = 1f - Math.Abs(x % 2f - 1f);
        float along = DOTween.Evaluate(ease, Math.Min(x, 1f)) * length;
        for (int i = 1; i < points.Length; i++)
        {
            float seg = Vector3.Distance(points[i - 1], points[i]);
            if (along > seg && i < points.Length - 1) { along -= seg; continue; }
            transform.position = Vector3.Lerp(points[i - 1], points[i], seg > 0f ? along / seg : 1f);
            if (orient && seg > 0f) transform.rotation = Quaternion.LookRotation(points[i] - points[i - 1]);
            break;
        }
        if (loop == LoopType.none && x >= 1f) Destroy(this);
    }
}
