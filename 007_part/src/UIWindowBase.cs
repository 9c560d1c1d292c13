/*
 * Shows and hides a window by playing its tweener forward or backward, then calls OnShowed or
 * OnHided once the tweener's duration has passed. OnHided deactivates the tweener's object.
 */
using UnityEngine;


public class UIWindowBase : MonoBehaviour
{

    public UITweener uiTweener;

    protected virtual void Initialize()
    {
    }

    void Awake()
    {
        uiTweener.gameObject.SetActive(false);
        Initialize();
    }

    public virtual void Show()
    {
        uiTweener.gameObject.SetActive(true);
        uiTweener.PlayForward();
        // Cancelling pending invokes stops an earlier Hide from deactivating the window partway
        // through a show.
        CancelInvoke();
        Invoke("OnShowed", uiTweener.duration);
    }

    public virtual void Hide()
    {
        uiTweener.PlayBackward();
        CancelInvoke();
        Invoke("OnHided", uiTweener.duration);
    }

    public virtual void OnShowed()
    {

    }

    public virtual void OnHided()
    {
        uiTweener.gameObject.SetActive(false);
    }


}
