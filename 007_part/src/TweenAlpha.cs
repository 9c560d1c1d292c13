using UnityEngine;
using UnityEngine.UI;

public class TweenAlpha : UITweener
{
    /// <summary>
    /// 开始值
    /// </summary>
    [Range(0, 1)]
    public float from = 0;
    /// <summary>
    /// 结束值
    /// </summary>
    [Range(0, 1)]
    public float to = 1;
    /// <summary>
    /// 图形集合
    /// </summary>
    private MaskableGraphic[] graphics;

    protected override void Init()
    {
        // The graphics list is gathered once and reused on later Init calls.
        if (graphics == null)
        {
            graphics = GetComponentsInChildren<MaskableGraphic>();
        }
        // Alpha is written per graphic, keeping each graphic's own RGB; children added after Init
        // are not animated.
        foreach (var graph in graphics)
        {
            Color color = graph.color;
            color.a = from;
            graph.color = color;
        }
    }


    protected override void ApplyLerp(float lerp)
    {
        // A sequence resets its children before their own Start has run Init.
        if (graphics == null)
        {
            graphics = GetComponentsInChildren<MaskableGraphic>();
        }
        foreach (var graph in graphics)
        {
            Color color = graph.color;
            color.a = Mathf.Lerp(from, to, lerp);
            graph.color = color;
        }
    }

}
