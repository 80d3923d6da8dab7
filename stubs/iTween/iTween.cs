// Stand-in for iTween: each call adds an iTween component to the target GameObject, which animates
// in its own Update and destroys itself when done (so destroying the object stops it).
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeOutQuad,
        easeInCubic, easeOutCubic,
        easeOutExpo,
        easeInBounce, easeOutBounce
    }

    public enum LoopType
    {
        none,
        loop,
        pingPong
    }

    private enum Kind { MoveTo, MoveBy, ScaleTo, RotateTo, RotateAdd, ShakePosition, ShakeRotation, ColorTo }

    private Kind kind;
    private Hashtable args;
    private float time, delay, waited, position;
    private DG.Tweening.Ease ease;
    private LoopType loopType;
    private bool isLocal, ignoreTimeScale, begun, reverse, stopped;
    private Vector3 from, to;       // start and end; By/Add: to is the amount; RotateTo: the turn
    private Color fromColor, toColor;
    private float applied;          // eased progress already added (MoveBy, RotateAdd)
    private SpriteRenderer sprite;
    private UnityEngine.UI.Graphic graphic;

    // Pairs of key and value; keys are compared ignoring case.
    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            hash[args[i]] = args[i + 1];
        }
        return hash;
    }

    public static void MoveTo(GameObject target, Vector3 position, float time) => MoveTo(target, Hash("position", position, "time", time));

    // "position" and/or x, y, z; world position unless islocal.
    public static void MoveTo(GameObject target, Hashtable args) => Launch(target, args, Kind.MoveTo);

    // "amount" and/or x, y, z, added along the object's own axes.
    public static void MoveBy(GameObject target, Hashtable args) => Launch(target, args, Kind.MoveBy);

    public static void ScaleTo(GameObject target, Vector3 scale, float time) => ScaleTo(target, Hash("scale", scale, "time", time));

    public static void ScaleTo(GameObject target, Hashtable args) => Launch(target, args, Kind.ScaleTo);

    // "amount" and/or x, y, z multiply the local scale.

    public static void RotateTo(GameObject target, Vector3 rotation, float time) => RotateTo(target, Hash("rotation", rotation, "time", time));

    // "rotation" and/or x, y, z in degrees, the short way round; world unless islocal.
    public static void RotateTo(GameObject target, Hashtable args) => Launch(target, args, Kind.RotateTo);

    // "amount" and/or x, y, z degrees added about the object's own axes.
    public static void RotateAdd(GameObject target, Hashtable args) => Launch(target, args, Kind.RotateAdd);

    public static void ShakeRotation(GameObject target, Vector3 amount, float time) => ShakeRotation(target, Hash("amount", amount, "time", time));

    public static void ShakeRotation(GameObject target, Hashtable args) => Launch(target, args, Kind.ShakeRotation);

    public static void ShakePosition(GameObject target, Vector3 amount, float time) => Launch(target, Hash("amount", amount, "time", time), Kind.ShakePosition);

    public static void FadeTo(GameObject target, float alpha, float time) => Launch(target, Hash("alpha", alpha, "time", time), Kind.ColorTo);

    public static void ColorTo(GameObject target, Color color, float time) => Launch(target, Hash("color", color, "time", time), Kind.ColorTo);

    // Removes the object's tweens where they are, without completing them.
    public static void Stop(GameObject target)
    {
        foreach (var tween in target.GetComponents<iTween>())
        {
            tween.Halt();
        }
    }

    private static void Launch(GameObject target, Hashtable args, Kind kind)
    {
        args = new Hashtable(args, StringComparer.OrdinalIgnoreCase);
        var tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = args;
        // Only "time" sets the length. iTween's "speed" key, which it turns into a time from the
        // distance, is ignored in this stub, so such a tween runs for the default one second.
        tween.time = Float(args, "time", 1f);
        tween.delay = Float(args, "delay", 0f);
        tween.isLocal = args["islocal"] is bool local && local;
        tween.ignoreTimeScale = args["ignoretimescale"] is bool ignore && ignore;
        var easeType = args["easetype"] switch
        {
            EaseType e => e,
            string s => Enum.Parse<EaseType>(s, true),
            _ => EaseType.easeOutExpo
        };
        tween.ease = Enum.Parse<DG.Tweening.Ease>(easeType == EaseType.linear ? "Linear" : easeType.ToString().Substring(4));
        tween.loopType = args["looptype"] switch
        {
            LoopType l => l,
            string s => Enum.Parse<LoopType>(s, true),
            _ => LoopType.none
        };
    }

    private void Update()
    {
        if (stopped)
        {
            return;
        }
        float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!begun)
        {
            waited += dt;
            if (waited < delay)
            {
                return;
            }
            dt = waited - delay;
            Begin();
        }
        position += dt;
        if (time > 0f && position < time)
        {
            Render(reverse ? 1f - position / time : position / time);
            return;
        }
        Render(reverse ? 0f : 1f);
        if (loopType == LoopType.none)
        {
            Finish();
            return;
        }
        position = time > 0f ? position % time : 0f;
        reverse = loopType == LoopType.pingPong && !reverse;
    }

    // Reads the start values; a new absolute tween (not MoveBy or RotateAdd) replaces a running one
    // of the same kind on this object (a replaced shake first puts its start value back).
    private void Begin()
    {
        begun = true;
        if (kind != Kind.MoveBy && kind != Kind.RotateAdd)
        {
            foreach (var other in GetComponents<iTween>())
            {
                if (other != this && other.begun && !other.stopped && other.kind == kind)
                {
                    if (other.kind == Kind.ShakePosition || other.kind == Kind.ShakeRotation)
                    {
                        other.Render(1f);
                    }
                    other.Halt();
                }
            }
        }
        switch (kind)
        {
            case Kind.MoveTo:
                from = Position;
                to = Axes(args["position"] is Vector3 p ? p : from);
                break;
            case Kind.ScaleTo:
                from = transform.localScale;
                to = Axes(args["scale"] is Vector3 s ? s : from);
                break;
            case Kind.RotateTo:
                from = isLocal ? transform.localEulerAngles : transform.eulerAngles;
                var end = Axes(args["rotation"] is Vector3 r ? r : from);
                to = new Vector3(Turn(from.x, end.x), Turn(from.y, end.y), Turn(from.z, end.z));
                break;
            case Kind.ShakePosition:
                from = Position;
                to = Axes(args["amount"] is Vector3 sp ? sp : Vector3.zero);
                break;
            case Kind.ShakeRotation:
                from = transform.localEulerAngles;
                to = Axes(args["amount"] is Vector3 sr ? sr : Vector3.zero);
                break;
            case Kind.ColorTo:
                // Only this object's own SpriteRenderer or UI Graphic is coloured. iTween's
                // ColorTo and FadeTo also reach renderer materials and lights, and by default the
                // children too ("includechildren"), which this stub ignores.
                sprite = GetComponent<SpriteRenderer>();
                graphic = sprite == null ? GetComponent<UnityEngine.UI.Graphic>() : null;
                fromColor = sprite != null ? sprite.color : graphic != null ? graphic.color : Color.white;
                toColor = args["color"] is Color c ? c : fromColor;
                if (args.Contains("alpha"))
                {
                    toColor.a = Float(args, "alpha", fromColor.a);
                }
                break;
            default: // MoveBy, RotateAdd
                to = Axes(args["amount"] is Vector3 v ? v : Vector3.zero);
                break;
        }
    }

    // Sets the values at progress t (0 start, 1 end).
    private void Render(float t)
    {
        float e = DG.Tweening.Easing.Evaluate(ease, t);
        switch (kind)
        {
            case Kind.MoveTo:
                Position = from + (to - from) * e;
                break;
            case Kind.ScaleTo:
                transform.localScale = from + (to - from) * e;
                break;
            case Kind.RotateTo:
                if (isLocal)
                {
                    transform.localEulerAngles = from + to * e;
                }
                else
                {
                    transform.eulerAngles = from + to * e;
                }
                break;
            case Kind.MoveBy:
                transform.position += transform.rotation * (to * (e - applied));
                applied = e;
                break;
            case Kind.RotateAdd:
                var turn = to * (e - applied);
                transform.Rotate(turn.x, turn.y, turn.z);
                applied = e;
                break;
            case Kind.ShakePosition:
                Position = from + Shake(t);
                break;
            case Kind.ShakeRotation:
                transform.localEulerAngles = from + Shake(t);
                break;
            case Kind.ColorTo:
                var c = new Color(fromColor.r + (toColor.r - fromColor.r) * e, fromColor.g + (toColor.g - fromColor.g) * e,
                    fromColor.b + (toColor.b - fromColor.b) * e, fromColor.a + (toColor.a - fromColor.a) * e);
                if (sprite != null)
                {
                    sprite.color = c;
                }
                else if (graphic != null)
                {
                    graphic.color = c;
                }
                break;
        }
    }

    private void Finish()
    {
        Halt();
        // Only "oncomplete" is acted on. iTween's "onstart" and "onupdate" keys, which it calls
        // when the tween starts and on each update, are ignored in this stub.
        if (args["oncomplete"] is string method)
        {
            var receiver = args["oncompletetarget"] as GameObject ?? gameObject;
            if (receiver == null)
            {
                return;
            }
            if (args.Contains("oncompleteparams"))
            {
                receiver.SendMessage(method, args["oncompleteparams"]);
            }
            else
            {
                receiver.SendMessage(method);
            }
        }
    }

    private void Halt()
    {
        stopped = true;
        Destroy(this);
    }

    private Vector3 Position
    {
        get => isLocal ? transform.localPosition : transform.position;
        set
        {
            if (isLocal)
            {
                transform.localPosition = value;
            }
            else
            {
                transform.position = value;
            }
        }
    }

    // A random offset within the amount, shrinking to zero at the end.
    private Vector3 Shake(float t)
    {
        float left = 1f - t;
        return new Vector3(to.x * UnityEngine.Random.Range(-1f, 1f), to.y * UnityEngine.Random.Range(-1f, 1f),
            to.z * UnityEngine.Random.Range(-1f, 1f)) * left;
    }

    // The value with x, y, z replaced by the args that give them.
    private Vector3 Axes(Vector3 v) => new Vector3(Float(args, "x", v.x), Float(args, "y", v.y), Float(args, "z", v.z));

    private static float Float(Hashtable args, string key, float fallback) =>
        args.Contains(key) && args[key] != null ? Convert.ToSingle(args[key]) : fallback;

    // The turn from a to b in degrees, within [-180, 180].
    private static float Turn(float a, float b)
    {
        float d = (b - a) % 360f;
        return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
    }
}
