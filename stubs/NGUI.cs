// Small working replacement for the NGUI user-interface kit: labels, textures, the UI camera, the
// centring grid and the tweens, with only the members that are called.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text = "";
}

public class UITexture : MonoBehaviour
{
    public Color color = Color.white;
}

public class UICamera : MonoBehaviour
{
    public static Camera currentCamera;

    void Awake()
    {
        currentCamera = GetComponent<Camera>();
    }
}

public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);
    public OnCenterCallback onCenter;

    // Moves this grid so that the child stands at its centre.
    public void CenterOn(Transform target)
    {
        transform.localPosition = -target.localPosition;
        if (onCenter != null)
        {
            onCenter(target.gameObject);
        }
    }
}

/// <summary>
/// Samples each frame from 0 to 1 (forward) or back to 0 (reverse) over duration, then disables itself.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public enum Method
    {
        Linear,
        EaseIn,
        EaseOut
    }

    public Method method;
    public float duration = 1;
    float factor;
    float direction = 1;

    public void PlayForward()
    {
        direction = 1;
        enabled = true;
    }

    public void PlayReverse()
    {
        direction = -1;
        enabled = true;
    }

    void Update()
    {
        factor = Mathf.Clamp(factor + direction * Time.deltaTime / duration, 0, 1);
        Sample();
    }

    void Sample()
    {
        float f = method == Method.EaseIn ? factor * factor : method == Method.EaseOut ? 1 - (1 - factor) * (1 - factor) : factor;
        OnUpdate(f);
        if (factor == (direction > 0 ? 1 : 0))
        {
            enabled = false;
        }
    }

    protected abstract void OnUpdate(float factor);

    // Adds or reuses the tween and starts it from the current value, which the caller sets next.
    protected static T Begin<T>(GameObject go, float duration) where T : UITweener, new()
    {
        T tween = go.GetComponent<T>() ?? go.AddComponent<T>();
        tween.duration = duration;
        tween.method = Method.Linear;
        tween.factor = 0;
        tween.PlayForward();
        return tween;
    }

    // A tween of no duration applies at once.
    protected T Settle<T>() where T : UITweener
    {
        if (duration <= 0)
        {
            factor = 1;
            Sample();
        }
        return (T)this;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from, to;

    protected override void OnUpdate(float f)
    {
        transform.localScale = Vector3.Lerp(from, to, f);
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale tween = Begin<TweenScale>(go, duration);
        tween.from = go.transform.localScale;
        tween.to = scale;
        return tween.Settle<TweenScale>();
    }
}

public class TweenAlpha : UITweener
{
    public float from, to;

    protected override void OnUpdate(float f)
    {
        Color color = renderer.material.color;
        color.a = from + (to - from) * f;
        renderer.material.color = color;
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha tween = Begin<TweenAlpha>(go, duration);
        tween.from = go.renderer.material.color.a;
        tween.to = alpha;
        return tween.Settle<TweenAlpha>();
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from, to;

    protected override void OnUpdate(float f)
    {
        transform.localPosition = Vector3.Lerp(from, to, f);
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition tween = Begin<TweenPosition>(go, duration);
        tween.from = go.transform.localPosition;
        tween.to = pos;
        return tween.Settle<TweenPosition>();
    }
}

public class TweenRotation : UITweener
{
    public Vector3 from, to;

    protected override void OnUpdate(float f)
    {
        transform.localRotation = Quaternion.Euler(Vector3.Lerp(from, to, f));
    }

    public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
    {
        TweenRotation tween = Begin<TweenRotation>(go, duration);
        tween.from = go.transform.localRotation.eulerAngles;
        tween.to = rot.eulerAngles;
        return tween.Settle<TweenRotation>();
    }
}
