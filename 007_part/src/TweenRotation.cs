/*
 * Tweens local Euler angles component by component, so from 0 to 360 makes a full turn.
 */
using UnityEngine;

public class TweenRotation : UITweener {
    public Vector3 from;
    public Vector3 to;

    protected override void Init() {
        transform.localEulerAngles = from;
    }

    protected override void ApplyLerp(float lerp) {
        transform.localEulerAngles = from + (to - from) * lerp;
    }
}
