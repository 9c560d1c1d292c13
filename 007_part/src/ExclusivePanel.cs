/*
 * Makes one panel modal at a time: enabling a panel turns off every enabled Selectable in the
 * scene outside its own hierarchy and records them. Disabling the panel turns those controls back
 * on. The static currentPanel links panels, so a newly enabled panel first releases the previous
 * one's frozen controls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ExclusivePanel : MonoBehaviour {

    /// <summary>
    /// 当前打开的窗口
    /// </summary>
    static ExclusivePanel currentPanel;

    /// <summary>
    /// 存储冻结的控件
    /// </summary>
    HashSet<Selectable> Colliders = new HashSet<Selectable>();

    /// <summary>
    /// 打开该面板
    /// </summary>
    protected void OnEnable() {
        if (currentPanel) {
            currentPanel.ReleaseColliders();
        }
        // 打开当前面板
        currentPanel = this;
        // 冻结其他面板控件
        Transform trans = transform;
        Selectable[] selectables = FindObjectsOfType<Selectable>();

        foreach (Selectable select in selectables) {
            // Controls that are already disabled are skipped, so a release never switches on one
            // that was off before.
            if (!select.enabled) {
                continue;
            }

            if (select.transform.IsChildOf(trans)) {
                continue;
            }

            // 禁用
            select.enabled = false;
            // 保存禁用的控件，再当该面板关闭时恢复禁用的空间
            Colliders.Add(select);

        }
    }

    /// <summary>
    /// 关闭该面板
    /// </summary>
    protected void OnDisable() {
        if (currentPanel == this)
            ReleaseColliders();
    }

    /// <summary>
    /// 恢复禁用的空间
    /// </summary>
    void ReleaseColliders() {
        foreach (Selectable selectable in Colliders) {
            if (!selectable) {
                continue;
            }

            selectable.enabled = true;
        }
        Colliders.Clear();
    }

}
