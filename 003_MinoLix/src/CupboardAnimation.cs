/*
 * Each frame, advances the move, rotate and curved tweens in that order, but only once all three
 * fields are assigned.
 */
using UnityEngine;

public class CupboardAnimation : MonoBehaviour
{
    public SimpleTween.LinearMoveTween moveTween;
    public SimpleTween.RotateTween rotateTween;
    public SimpleTween.CurvedTween curvedTween;
    void Update()
    {
        if (moveTween != null && rotateTween != null && curvedTween != null)
        {
            moveTween.Update();
            rotateTween.Update();
            curvedTween.Update();
        }
    }
}
