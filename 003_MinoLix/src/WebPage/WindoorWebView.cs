/*
 * Runs an embedded-browser side panel that lists door and window resources for the selected
 * WinDoorBase. On show it takes the selection from the 2D drag model, or in 3D from the model's
 * existing SelectObj, and observes it so the list follows select and unselect events. SetType sets
 * the panel title and loads the page with a mapid code for the door or window kind. The page calls
 * UpdateResInfo and ClickResItem with a resource GUID. Coroutines then request download info,
 * report progress back through editorClient_downloadSchedule, download if needed, and replace the
 * selection through a 2D or 3D undoable action.
 */
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.Game.WinDoor;
using MinoLix.HSAction;
using MinoLix.Tool;
using MinoLix.UIMgr;
using MinoLix.Network;
using MinoLix.DatabaseTableObj;
using MinoLix.ResManager;
using MinoLix.DownloadMgr;
using MinoLix.Impl;
using MinoLix.Draw2D;
using MinoLix.SidePanel;
using MinoLix.Edit3D;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using ZenFulcrum.EmbeddedBrowser;

namespace MinoLix.WebPage
{
    public class WindoorWebView : WebView, IObserver
    {
        /// <summary>
        /// Key for this view's page entry.
        /// </summary>
        public override System.String WebName
        {
            get { return "door_url"; }
        }

        protected override void OnShow()
        {
            base.OnShow();

            var state = TSingleton<StateManager>.Instance().GetCurState();
            // In 3D the list is built from the SelectObj already in the model; in every other
            // state SelectObj is taken from the 2D drag selection, and the page is not reloaded.
            if (state is ThreeDState)
                ShowWindoorList();
            else
            {
                // The as cast yields null when the dragged item is not a WinDoorBase, so SelectObj
                // can be null.
                var ob =
                TSingleton<UIController>.Instance()
                    .GetModel<Draw2DView, Draw2DModel>()
                    .SelectedDragItem as WinDoorBase;
                m_Model.Cast<WindoorListModel>().SelectObj = ob;
            }

            // Observing the selection lets OnNotify show or hide the list; OnHide removes the
            // observer from whatever SelectObj holds when it runs.
            if(m_Model.Cast<WindoorListModel>().SelectObj != null)
            {
                m_Model.Cast<WindoorListModel>().SelectObj.AddObserver(this);
            }
        }

        protected override void OnHide()
        {
            base.OnHide();

            if (m_Model.Cast<WindoorListModel>().SelectObj != null)
            {
                m_Model.Cast<WindoorListModel>().SelectObj.RemoveObserver(this);
            }
        }

        public override Vector2 GetSize()
        {
            // The first child's RectTransform is looked up lazily and cached; SetSize shares the
            // same cache.
            if (m_objTransform == null)
            {
                m_objTransform = gameObject.transform.GetChild(0) as RectTransform;
            }
            return m_objTransform.sizeDelta;
        }

        public override bool OnKeyUp(KeyCode key, PressedKey eKeyStat)
        {
            return base.OnKeyUp(key, eKeyStat);
        }

        public void SetSize(Vector2 size)
        {
            if (m_objTransform == null)
            {
                m_objTransform = gameObject.transform.GetChild(0) as RectTransform;
            }
            m_objTransform.sizeDelta = size;
        }

        protected override void OnBrowserLoad(JSONNode obj)
        {
            base.OnBrowserLoad(obj);
        }

        public void UpdateResInfo(JSONNode node)
        {
            // The first JSON element is the GUID; the coroutine overload with the same name does
            // the work.
            string strGuid = node[0].Value.ToString();
            StartCoroutine(UpdateResInfo(strGuid));
        }

        public void ClickResItem(JSONNode node)
        {
            // An empty node only logs a parse error message and starts nothing.
            if (node.Count >= 1)
            {
                string strGuid = node[0].Value.ToString();
                StartCoroutine(DownloadResource(strGuid));
                Debug.Log("ClickResItem : id" + strGuid);
            }
            else
            {
                TSingleton<UIHelper>.Instance().LogMessage("数据解析出错！", HUD.MessageColor.Black);
            }
        }

        private IEnumerator DownloadResource(string resId)
        {
            // A failed info request logs the error and ends the coroutine.
            DownloadResInfo opResInfo = DownloadResInfo.PostRequestDownloadResInfo(resId);
            yield return new AsyncNetOp(opResInfo);
            if (!opResInfo.IsUploadSuccess())
            {
                TSingleton<UIHelper>.Instance().LogMessage("请求资源信息失败 +1：" + opResInfo.GetErrorMsg(),
                    HUD.MessageColor.Black);
                yield break;
            }

            Resource localRes = TSingleton<ResourceManager>.Instance().GetResourcesByGuid(resId);
            // A local file that exists, and for which TrySetUpdate returns false, is used directly
            // for replacement; UpdateResInfo treats that same false result as progress 100.
            if (localRes != null && File.Exists(localRes.GetAssetPathByLevel()) && !opResInfo.TrySetUpdate(localRes))
            {
                ReplaceGoodsItem(resId);
            }
            else
            {
                Resource resource = opResInfo.GetResource();
                // The download result goes to the page as the progress value even when it is 0 or
                // below and a failure was logged; this branch does not replace the selection.
                DownloadRes downloader = DownloadRes.PostDowloadRes(resource, "");
                yield return new AsyncNetOp(downloader);

                int res = downloader.GetDownloadResult();
                if (res <= 0)
                {
                    TSingleton<UIHelper>.Instance().LogMessage("下载资源失败 +1：" + downloader.GetErrorMsg(),
                        HUD.MessageColor.Black);
                }

                CallDownloadSchedule(resId, res);
            }
        }

        private IEnumerator UpdateResInfo(string resGuid)
        {
            // Any progress above -0.001, which includes 0, ends the coroutine without calling the
            // page; only GUIDs with a negative progress are checked.
            if (TSingleton<DownloadProgressManager>.Instance().GetResDowloadProgress(resGuid) > -0.001f)
            {
                yield break;
            }
            DownloadResInfo downloader = DownloadResInfo.PostRequestDownloadResInfo(resGuid);
            yield return new AsyncNetOp(downloader);

            // Progress values sent to the page: -1 when the info request fails, 0 when there is no
            // local file or TrySetUpdate returns true, and 100 otherwise.
            if (!downloader.IsUploadSuccess())
            {
                CallDownloadSchedule(resGuid, -1);
                yield break;
            }

            Resource resource = TSingleton<ResourceManager>.Instance().GetResourcesByGuid(resGuid);
            if (resource == null || !File.Exists(resource.GetAssetPathByLevel()))
            {
                CallDownloadSchedule(resGuid, 0);
                yield break;
            }

            if (downloader.TrySetUpdate(resource))
            {
                CallDownloadSchedule(resGuid, 0);
                yield break;
            }
            else
            {
                CallDownloadSchedule(resGuid, 100);
            }
        }

        private void CallDownloadSchedule(string guid, int progress)
        {
            // Calls the page's JavaScript function with the GUID and the integer progress.
            this.CallFunction("editorClient_downloadSchedule", guid, progress);
        }
        

        public void ShowWindoorList()
        {
            DragType type;
            DoorType doortype;

            var state = TSingleton<StateManager>.Instance().GetCurState();
                // Only Draw2DState and ThreeDState set the type; in any other state nothing
                // happens.
                if (state is Draw2DState)
                {
                    Draw2DModel model = TSingleton<UIController>.Instance().GetModel<Draw2DView, Draw2DModel>();
                    var drgItem = model.SelectedDragItem;

                    var ob = drgItem as WinDoorBase;
                    // SelectObj is reassigned even when the drag item is not a WinDoorBase, while
                    // the type is still read from the item's drag info when that info is present.
                    m_Model.Cast<WindoorListModel>().SelectObj = ob;

                    if (model != null && drgItem != null && drgItem.GetDragInfo() != null)
                    {
                        type = drgItem.GetDragInfo().m_eType;
                        doortype = drgItem.GetDragInfo().m_DoorType;
                        SetType(type, doortype);
                    }
                }
                else if (state is ThreeDState)
                {
                    // In 3D the type comes from the SelectObj set earlier; with no selection, the
                    // page is left as it is.
                    var obj = m_Model.Cast<WindoorListModel>().SelectObj as WinDoorBase;
                    if (obj != null)
                    {
                        type = obj.GetDragInfo().m_eType;
                        doortype = obj.GetDragInfo().m_DoorType;
                        SetType(type, doortype);
                    }
                }
        }

        private void SetType(DragType type, DoorType doortype)
        {
            int nType = 0;

            // Each kind sets the panel title and a mapid code. A single door starts with its base
            // code, and a known door subtype then replaces both the title and the code: SingleDoor
            // with InteriorDoor ends with 110402.
            switch (type)
            {
                case DragType.SingleDoor:
                    TSingleton<SidePanelMgr>.Instance().SetSidePanleTitieName(GetType(), "单开门");
                    nType = 110400;
                    switch (doortype)
                    {
                        case DoorType.EntryDoor:
                            TSingleton<SidePanelMgr>.Instance().SetSidePanleTitieName(GetType(), "入户门");
                            nType = 110401;
                            break;
                        case DoorType.InteriorDoor:
                            TSingleton<SidePanelMgr>.Instance().SetSidePanleTitieName(GetType(), "室内门");
                            nType = 110402;
                            break;
                        case DoorType.KitchenAndBathroomDoor:
                            TSingleton<SidePanelMgr>.Instance().SetSidePanleTitieName(GetType(), "厨卫门");
                            nType = 110403;
                            break;
                    }
                    break;
                case DragType.DoubleDoor:
                    TSingleton<SidePanelMgr>.Instance().SetSidePanleTitieName(GetType(), "双开门");
                    nType = 110500;
                    break;
                case DragType.MoveableDoor:
                    TSingleton<SidePanelMgr>.Instance().SetSidePanleTitieName(GetType(), "移门");
                    nType = 110600;
                    break;
                case DragType.NormalWindow:
                    TSingleton<SidePanelMgr>.Instance().SetSidePanleTitieName(GetType(), "普通窗");
                    nType = 110700;
                    break;
                case DragType.BayWindow:
                    TSingleton<SidePanelMgr>.Instance().SetSidePanleTitieName(GetType(), "飘窗");
                    nType = 110900;
                    break;
                case DragType.FrenchWindow:
                    TSingleton<SidePanelMgr>.Instance().SetSidePanleTitieName(GetType(), "落地窗");
                    nType = 110800;
                    break;
            }

            // A drag type with no case leaves nType at 0, so nothing is loaded.
            if (nType == 0)
                return;

            // The code is appended with an ampersand to the configured page Url; a DoubleDoor
            // gives Url + "&mapid=110500".
            string updateurl = m_pageInfo.Url + "&mapid=" + (nType).ToString();
            
            LoadUrl(updateurl);
        }

        private void OnReplaceBeginAction(WinDoorBase windoor, Resource res)
        {
            // The 2D or 3D action manager is chosen from the current state; OnReplaceEndAction
            // repeats the same check, so Begin and End must run in the same state to reach the
            // same manager.
            var state = TSingleton<StateManager>.Instance().GetCurState();
            //2D状态下替换
            if (state is Draw2DState)
            {
                ActionManager.Get(ActionType.AMT_2D).Begin<Obj3DWinDoorReplaceAction2D>(
                    windoor, res);
            }
            else
            {
                ActionManager.Get(ActionType.AMT_3D).Begin<Obj3DWinDoorReplaceAction>(
                windoor, res);
            }
        }

        private void OnReplaceEndAction(WinDoorBase windoor)
        {
            var state = TSingleton<StateManager>.Instance().GetCurState();
            //2D状态下替换
            if (state is Draw2DState)
            {
                // End hands over the undo/redo refresh of the view that matches the manager.
                ActionManager.Get(ActionType.AMT_2D).End(
                    TSingleton<UIController>.Instance().GetView<Draw2DView>().UpdateUndoRedo);
            }
            else
            {
                ActionManager.Get(ActionType.AMT_3D).End(
                    TSingleton<UIController>.Instance().GetView<Edit3DView>().UpdateUndoRedo);
            }
        }

        private void ReplaceGoodsItem(string dragGuid)
        {
            var localRes = TSingleton<ResourceManager>.Instance().GetResourcesByGuid(dragGuid);
            // Without a usable local file the download is restarted on SystemManager's component
            // rather than on this view. DownloadResource calls here only after confirming the file
            // exists, so the two do not loop.
            if (localRes == null || !File.Exists(localRes.GetAssetPathByLevel()))
            {
                TSingletonComponent<SystemManager>.Instance().StartCoroutine(DownloadResource(dragGuid));

                return;
            }

            var windoor = m_Model.Cast<WindoorListModel>().SelectObj as WinDoorBase;

            // Begin and End run back to back, so the replacement is recorded as one undoable
            // action on the chosen manager.
            OnReplaceBeginAction(windoor, localRes);
            OnReplaceEndAction(windoor);
        }

        #region IObserver implementation

        public void OnNotify(object sender, ObservedEvent e)
        {
            // Events from any object other than the current SelectObj are ignored; unselect hides
            // the list and select shows it.
            if (sender == m_Model.Cast<WindoorListModel>().SelectObj)
            {
                if (e is Spawn3DUnselected)
                {
                    TSingleton<UIHelper>.Instance().ShowWindoorList(false);
                    return;
                }

                if (e is Spawn3DSelected)
                {
                    TSingleton<UIHelper>.Instance().ShowWindoorList(true);
                }
            }
        }

        #endregion
    }
}
