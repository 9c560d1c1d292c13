/*
 * Fades the assigned AudioSource's volume between from and to, both in the range 0 to 1.
 */
using UnityEngine;

public class TweenVolunme : UITweener
{
    public AudioSource audio;

    [Range(0, 1)]
    public float from;
    [Range(0, 1)]
    public float to;

    protected override void Init()
    {
        audio.volume = from;
    }

    protected override void ApplyLerp(float lerp)
    {
        audio.volume = Mathf.Lerp(from, to, lerp);
    }
}
