/*
 * Base for time-driven tweens: a subclass sets its start state in Init, which runs once from
 * Start, and maps a 0 to 1 factor onto a property in ApplyLerp. On each frame when it is not
 * stopped, Update moves tweenFator toward 1 (forward) or 0 (backward), passes it through curve and
 * applies the result. At the end, the tween stops, may restart or reverse according to loopType,
 * and then calls callBack. PlayForward and PlayBackward enable the component and clear stopped,
 * keeping the current factor unless reset is passed.
 */
using System;
using UnityEngine;

public abstract class UITweener : MonoBehaviour {

    /// <summary>
    /// 持续时间
    /// </summary>
    public float duration = 0.5f;
    /// <summary>
    /// 曲线
    /// </summary>
    public AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);

    private Action m_callBack;
    public Action callBack { get { return m_callBack;} set { m_callBack = value; } }
    /// <summary>
    /// 是否是正向的变化过程
    /// </summary>
    protected bool forward = true;
    /// <summary>
    /// 是否停止
    /// </summary>
    protected bool stopped;
    /// <summary>
    /// 循环类型
    /// </summary>
    public TweenLoopType loopType;
    /// <summary>
    /// 因子
    /// </summary>
    float m_tweenFator;
    public float tweenFator { get { return m_tweenFator; } protected set { m_tweenFator = value; } }

    /// <summary>
    /// 初始化
    /// </summary>
    protected abstract void Init();
    /// <summary>
    /// 应用插值
    /// </summary>
    protected abstract void ApplyLerp(float lerp);
    /// <summary>
    /// 暂停
    /// </summary>
    public void Stop() {
        stopped = true;
    }
    /// <summary>
    /// 恢复到之前的状态
    /// </summary>
    /// <param name="forward"></param>
    public void Reset(bool forward) {
        // Jumps straight to one end and applies it, leaving the tween stopped.
        if (forward)
            tweenFator = 0;
        else
            tweenFator = 1;

        stopped = true;
        ApplyLerp(tweenFator);
    }

    public virtual void PlayBackward(bool reset = false) {
        enabled = true;
        stopped = false;
        forward = false;
        if (reset) {
            //如果重置，设置到初始状态
            tweenFator = 1;
        }
    }

    public virtual void PlayForward(bool reset = false) {
        enabled = true;
        stopped = false;
        forward = true;
        if (reset) {
            tweenFator = 0;
        }
    }

    /// <summary>
    ///  动画播放完成
    /// </summary>
    protected void Completed() {
        if (callBack != null) {
            callBack();
        }
    }

    void Start() {
        Init();
    }

    void Update() {
        if (stopped) {
            return;
        }
        // The step is 1/duration per second, so with duration 0.5 and a 0.02 s frame the factor
        // moves 0.04 per frame and takes 25 frames to cross.
        tweenFator = Mathf.MoveTowards(tweenFator, forward ? 1 : 0, 1 / duration * Time.deltaTime);
        ApplyLerp(curve.Evaluate(tweenFator));

        //如果是最终值
        if (tweenFator == (forward ? 1 : 0)) {
            //暂停
            stopped = true;
            switch (loopType) {
                case TweenLoopType.No:
                break;
                // Loop jumps back to the start end, so the next frame begins a new pass in the
                // same direction.
                case TweenLoopType.Loop:
                //设置为重新从开始端进行动画
                tweenFator = forward ? 0 : 1;
                stopped = false;
                break;
                case TweenLoopType.PingPong:
                //设置为往返播放
                forward = !forward;
                stopped = false;
                break;
                default:
                break;
            }
            // callBack fires every time an end is reached, including each pass of Loop and
            // PingPong.
            Completed();
        }
    }

    public virtual void SetStartToCurrentValue() {

    }

    public virtual void SetEndToCurrentValue() {

    }

    public enum TweenLoopType {
        /// <summary>
        /// 不重复播放
        /// </summary>
        No,
        /// <summary>
        /// 重复播放,从头开始播放
        /// </summary>
        Loop,
        /// <summary>
        /// 重复播放，完成后再反着播
        /// </summary>
        PingPong,
    }

}
