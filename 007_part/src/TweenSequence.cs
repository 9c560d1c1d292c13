/*
 * Plays child tweens one after another by chaining their callBack. When a child finishes, it calls
 * NextTween, which disables it and starts the next one in the current direction. Once the index
 * passes either end, NextTween invokes the sequence's own callBack instead. The sequence never
 * animates itself: it keeps stopped true so its Update does nothing.
 */
using UnityEngine;

public class TweenSequence : UITweener
{
    public UITweener[] tweens;
    private int currnetIndex;

    void NextTween()
    {
        tweens[currnetIndex].enabled = false;
        if (forward)
            currnetIndex++;
        else
            currnetIndex--;
        if (currnetIndex < tweens.Length && currnetIndex >= 0)
        {
            if (forward)
                tweens[currnetIndex].PlayForward();
            else
                tweens[currnetIndex].PlayBackward();
            tweens[currnetIndex].callBack = NextTween;
        }
        else
        {
            //所有的动画都播放完成了
            

            if (callBack != null)
            {
                callBack();
            }
        }

    }

    /// <summary>
    /// 不使用
    /// </summary>
    /// <param name="lerp"></param>
    protected override void ApplyLerp(float lerp)
    {

    }


    public override void PlayBackward(bool reset = false)
    {
        base.PlayBackward(reset);
        stopped = true;
        // Clamping keeps the index valid after an earlier run left it one past either end.
        currnetIndex = Mathf.Clamp(currnetIndex, 0, tweens.Length - 1);
        tweens[currnetIndex].callBack = NextTween;
        tweens[currnetIndex].PlayBackward();
    }

    public override void PlayForward(bool reset = false)
    {
        base.PlayForward(reset);
        stopped = true;
        currnetIndex = Mathf.Clamp(currnetIndex, 0, tweens.Length - 1);
        tweens[currnetIndex].callBack = NextTween;
        tweens[currnetIndex].PlayForward();
    }

    protected override void Init()
    {
        stopped = true;
        foreach (var item in tweens)
        {
            // Every child is set to its start state and disabled first, so only the child being
            // played runs.
            item.Reset(true);
            item.enabled = false;
        }

        //播放第一个动画
        if (tweens.Length > 0)
        {
            tweens[0].callBack = NextTween;
            tweens[0].PlayForward();
        }
    }
}
