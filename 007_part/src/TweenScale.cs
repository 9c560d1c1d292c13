/*
 * Tweens local scale, by default growing from zero to full size as the factor goes from 0 to 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class TweenScale : UITweener {
    public Vector3 from = Vector3.zero;
    public Vector3 to = Vector3.one;

    protected override void Init() {
        transform.localScale = from;
    }

    protected override void ApplyLerp(float lerp) {
        transform.localScale = from + (to - from) * lerp;
    }
}
