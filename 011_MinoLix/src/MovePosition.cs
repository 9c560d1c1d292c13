/*
 * Animates a UI element's RectTransform anchored position and size toward target values. Either
 * kind of tween is started through UITweenPos, which reuses or adds the component on the target
 * object. Update then moves the value a step closer each frame and runs an optional callback when
 * it arrives. Move and scale can run together, but they share the target object, duration and
 * start time, so the most recent SetMoveTo or SetScaleTo call sets those values for both.
 */
using UnityEngine;

public class MovePosition : MonoBehaviour
{
    /// <summary>
    /// The object whose RectTransform is animated; GetComponent&lt;RectTransform&gt; is called on
    /// it every frame, so it must have one.
    /// </summary>
    private GameObject optionObj;
    private float seconds;
    private Vector2 targetPosition;
    private Vector2 targetSize;

    private bool isMove;
    private bool isScale;

    /// <summary>
    /// Time.time when the last tween began; elapsed time is measured from here.
    /// </summary>
    private float currentTime;
    private UITweenFinishCall MoveTocall;
    private UITweenFinishCall ScaleTocall;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (isMove)
        {
            RectTransform targetImage = optionObj.GetComponent<RectTransform>();
            // Each frame interpolates from the current value, not from the start value, with a
            // factor of elapsed/seconds. With seconds = 1, after 0.5 s it moves halfway from where
            // it is now to the target, so motion is fastest at first. Once the factor reaches 1,
            // Lerp clamps it and the value lands exactly on the target.
            targetImage.anchoredPosition = Vector2.Lerp(targetImage.anchoredPosition, targetPosition, (Time.time - currentTime) / seconds);
            // Arrival is detected by comparing both vectors rounded to two decimals as text, so a
            // value within about 0.005 per axis counts as arrived.
            if (targetImage.anchoredPosition.ToString("f2") == targetPosition.ToString("f2"))
            {
                isMove = false;
                if(MoveTocall != null)
                {
                    MoveTocall();
                }
            }                
        }

        if (isScale)
        {
            RectTransform targetImage = optionObj.GetComponent<RectTransform>();
            targetImage.sizeDelta = Vector2.Lerp(targetImage.sizeDelta, targetSize, (Time.time - currentTime) / seconds);
            if (targetImage.sizeDelta.ToString("f2") == targetSize.ToString("f2"))
            {
                isScale = false;
                if (ScaleTocall != null)
                {
                    ScaleTocall();
                }
            }
        }
    }

    /// <summary>
    /// Overwrites any tween in progress and restarts the shared clock; a null callback means
    /// nothing runs on arrival.
    /// </summary>
    public void SetMoveTo(GameObject obj, Vector2 targetPos, float times,UITweenFinishCall call = null)
    {
        optionObj = obj;
        targetPosition = targetPos;
        seconds = times;
        isMove = true;
        currentTime = Time.time;
        MoveTocall = call;
    }

    public void SetScaleTo(GameObject obj, Vector2 targetScale, float times,UITweenFinishCall call = null)
    {
        optionObj = obj;
        targetSize = targetScale;
        seconds = times;
        isScale = true;
        currentTime = Time.time;
        ScaleTocall = call;
    }

    /// <summary>
    /// True from SetMoveTo until the position matches the target in Update.
    /// </summary>
    public bool IsMoveTo()
    {
        return isMove;
    }

    public bool IsScaleTo()
    {
        return isScale;
    }
}

public class UITweenPos
{

    /// <summary>
    /// Uses the MovePosition component already on obj or adds one, then animates obj itself; the
    /// component is returned so its state can be polled.
    /// </summary>
    public static MovePosition MoveTo(GameObject obj, Vector2 targetPos, float times, UITweenFinishCall moveToCall = null)
    {
        MovePosition move = obj.GetComponent<MovePosition>();

        if (move == null)
        {
            move = obj.AddComponent<MovePosition>();
        }
        if (move != null)
        {
            move.SetMoveTo(obj, targetPos, times,moveToCall);
        }

        return move;
    }
    public static MovePosition ScaleTo(GameObject obj, Vector2 targetSize, float times, UITweenFinishCall scaleToCall = null)
    {
        MovePosition move = obj.GetComponent<MovePosition>();

        if (move == null)
        {
            move = obj.AddComponent<MovePosition>();
        }
        if (move != null)
        {
            move.SetScaleTo(obj, targetSize, times,scaleToCall);
        }

        return move;
    }
}
