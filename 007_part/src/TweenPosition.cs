/*
 * Tweens the local position linearly between from and to. Context-menu helpers can store the
 * current position as either end or jump the object to one end.
 */
using UnityEngine;
using UnityEngine.UI;

public class TweenPosition : UITweener {
    public Vector3 from;
    public Vector3 to;


    protected override void Init() {
        transform.localPosition = from;
    }

    protected override void ApplyLerp(float lerp) {
        // At lerp 0.5 with from (0,0,0) and to (10,0,0), the object lands at (5,0,0).
        transform.localPosition = from + (to - from) * lerp;
    }


    [ContextMenu("设置当前值为From的值")]
    public override void SetStartToCurrentValue() {
        from = transform.localPosition;
        base.SetStartToCurrentValue();
    }

    [ContextMenu("设置当前值为To的值")]
    public override void SetEndToCurrentValue() {
        to = transform.localPosition;
        base.SetEndToCurrentValue();
    }

    [ContextMenu("切换到From值的状态")]
    void SetCurrentValueToStart() {
        transform.localPosition = from;
    }

    [ContextMenu("切换到To值的状态")]
    void SetCurrentValueToEnd() {
        transform.localPosition = to;
    }
}
