using UnityEngine;

public class TweenSize : UITweener
{
    public Vector2 from;
    public Vector2 to;
    private RectTransform rt;

    protected override void Init()
    {
        // Requires a RectTransform on this object; sizeDelta equals the size only when anchors are
        // not stretched.
        rt = GetComponent<RectTransform>();
        rt.sizeDelta = from;
    }

    protected override void ApplyLerp(float lerp)
    {
        // A sequence resets its children before their own Start has run Init.
        if (rt == null)
        {
            rt = GetComponent<RectTransform>();
        }
        rt.sizeDelta = Vector2.Lerp(from, to, lerp);
    }
}
