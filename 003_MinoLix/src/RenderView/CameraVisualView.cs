/*
 * Builds a strip of thumbnails for the house's saved camera views and lets the user delete a view
 * or apply one to the roaming camera. On show, CreateItems renders each view once through the
 * shared VisualShotCamera into its own temporary RenderTexture and places it in a clone of the
 * item template. Each clone is mapped to its data entry, so button handlers can find the entry
 * through the button's parent. Exit destroys the clones and returns the textures to Unity's pool,
 * flags the house as changed if anything was deleted, and hides the view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.Game.HouseManager;
using MinoLix.UIMgr;
using MinoLix.Tool;
using MinoLix.CameraMgr;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Linq;

namespace MinoLix.RenderView
{
    class CameraVisualView : ViewPresenter
    {
        [SerializeField]
        GameObject m_itemsPanel;
        [SerializeField]
        GameObject m_itemPanel;
        [SerializeField]
        GameObject m_exitBtn;

        /// <summary>
        /// Comes from House.CameraVisualDatas on each show. OnClickDelete removes entries from it.
        /// </summary>
        List<CameraVisualStruct> m_visualStructs;
        Camera m_camera;
        /// <summary>
        /// Set by OnClickDelete and read by Exit to decide whether the house is marked dirty.
        /// </summary>
        bool m_bDirty;
        /// <summary>
        /// Keys are the cloned item panels. DelBtn and LoadBtn are direct children of an item, so
        /// handlers get the key as the clicked button's transform.parent.
        /// </summary>
        Dictionary<GameObject, CameraVisualStruct> m_dicDataAttach;
        /// <summary>
        /// Holds every temporary texture made in CreateItems so that Exit can return each one with
        /// ReleaseTemporary.
        /// </summary>
        List<RenderTexture> m_renderTextureBuffer;
        protected override void PostInit()
        {
            base.PostInit();

            UIEventListener.Get(m_exitBtn).onClick = OnClickExit;
        }

        protected override void OnShow()
        {
            // Data and camera are fetched again on every show, so views saved since the last
            // opening appear.
            m_visualStructs = TSingleton<House>.Instance().CameraVisualDatas;
            m_camera = TSingletonComponent<GlobalObjectHelper>.Instance().VisualShotCamera;

            InitItems();
        }

        void InitItems()
        {
            // With a null or empty list no coroutine starts, and m_dicDataAttach may stay null.
            // Exit checks for that.
            if (m_visualStructs != null && m_visualStructs.Count > 0)
            {
                // CreateItems has no yield before it finishes, so StartCoroutine runs the whole
                // loop at once, inside this call.
                TSingletonComponent<SystemManager>.Instance().StartCoroutine(CreateItems(m_visualStructs));
            }
        }

        IEnumerator CreateItems(List<CameraVisualStruct> datas)
        {
            if (datas == null || datas.Count == 0)
            {
                yield break;
            }

            // Both collections are rebuilt on each pass. Exit clears them after destroying and
            // releasing what they hold.
            m_dicDataAttach = new Dictionary<GameObject, CameraVisualStruct>();
            m_renderTextureBuffer = new List<RenderTexture>();
            //使用外部纹理进行渲染
            for (int i = 0; i < datas.Count; i++)
            {
                // A 200x125 texture with a 24-bit depth buffer, taken from Unity's temporary pool.
                // It must go back through ReleaseTemporary.
                var rt = RenderTexture.GetTemporary(200, 125, 24);
                var data = datas[i];
                var item = Instantiate(m_itemPanel) as GameObject;
                UIEventListener.Get(item).onEnter = OnEnterItemPanel;
                UIEventListener.Get(item).onExit = OnExitItemPanel;
                // Find with a plain name looks only at direct children, so the template must have
                // children named exactly DelBtn and LoadBtn.
                var del = item.transform.Find("DelBtn").gameObject;
                var load = item.transform.Find("LoadBtn").gameObject;
                UIEventListener.Get(del).onClick = OnClickDelete;
                UIEventListener.Get(load).onClick = OnClickLoad;
                // The shared camera is pointed at this view's texture and pose before DoRender.
                // Every setting must be applied before the render, or the thumbnail shows the
                // previous view.
                m_camera.targetTexture = rt;
                m_camera.fieldOfView = data.Fov;
                m_camera.transform.position = data.CamrPosition;
                m_camera.rect = data.ViewPort;
                m_camera.transform.rotation = data.Rotation;
                DoRender();
                item.transform.SetParent(m_itemsPanel.transform);
                item.SetActive(true);
                item.transform.Find("RawImage").transform.GetComponent<RawImage>().texture = rt;
                item.transform.Find("Text").transform.GetComponent<Text>().text = "视角 " + (i + 1);
                m_dicDataAttach.Add(item, data);
                m_renderTextureBuffer.Add(rt);
                // Detaches the texture so later renders by this camera don't draw into this item's
                // thumbnail.
                m_camera.targetTexture = null;

            }
            yield break;
        }
        void DoRender()
        {
            // The camera object is switched on only around the manual Render call, so it draws
            // once per thumbnail rather than every frame.
            m_camera.gameObject.SetActive(true);
            m_camera.Render();
            m_camera.gameObject.SetActive(false);
        }

        void OnEnterItemPanel(GameObject obj)
        {
            var del = obj.transform.Find("DelBtn").gameObject;
            var load = obj.transform.Find("LoadBtn").gameObject;
            del.SetActive(true);
            load.SetActive(true);
        }

        void OnExitItemPanel(GameObject obj)
        {
            var del = obj.transform.Find("DelBtn").gameObject;
            var load = obj.transform.Find("LoadBtn").gameObject;
            del.SetActive(false);
            load.SetActive(false);
        }

        void OnClickDelete(GameObject obj)
        {
            var item = obj.transform.parent.gameObject;
            var data = m_dicDataAttach[item];
            m_visualStructs.Remove(data);
            // The item is only hidden. It stays in m_dicDataAttach, and Exit destroys it with the
            // others.
            item.SetActive(false);
            m_bDirty = true;
        }

        void OnClickLoad(GameObject obj)
        {
            Debug.Log("Load Camera Visual");
            var ctrl = TSingleton<CameraManager>.Instance().GetCtrl(CameraState.RoamCamera) as RoamCamera;
            var cam = ctrl.GetCamera();
            // Detaching first lets the saved world position be applied directly. SetParent keeps
            // world position by default, so reattaching to the character keeps that position.
            cam.transform.SetParent(null);
            var item = obj.transform.parent.gameObject;
            var data = m_dicDataAttach[item];
            ctrl.SetEulerRotation(data.Rotation.eulerAngles);
            ctrl.Character.transform.position = data.CharaterPosition;
            cam.transform.position = data.CamrPosition;
            cam.rect = data.ViewPort;
            cam.fieldOfView = data.Fov;
            cam.transform.SetParent(ctrl.Character.transform);
            // Passes the stored camera height minus 0.08, and the stored field of view, to
            // RenderCameraSettingView.UpdateRoamCamera.
            TSingleton<UIController>.Instance().GetView<RenderCameraSettingView>().UpdateRoamCamera(data.CamrPosition.y - 0.08f, data.Fov);

            Exit();
        }

        void OnClickExit(GameObject obj)
        {
            Exit();
        }

        void Exit()
        {
            // m_renderTextureBuffer is created together with m_dicDataAttach, so this one null
            // check covers both loops.
            if (m_dicDataAttach != null)
            {
                for (int i = 0; i < m_dicDataAttach.Count; i++)
                {
                    Destroy(m_dicDataAttach.ElementAt(i).Key);
                }
                m_dicDataAttach.Clear();

                for (int j = 0; j < m_renderTextureBuffer.Count; j++)
                {
                    RenderTexture.ReleaseTemporary(m_renderTextureBuffer[j]);
                }
                m_renderTextureBuffer.Clear();
            }
            if (m_bDirty)
            {
                // Only a deletion sets m_bDirty, so just closing or loading a view leaves the
                // house unflagged.
                TSingleton<House>.Instance().MarkDirty(true);
            }
            TSingleton<UIHelper>.Instance().ShowCameraVisualView(false);
        }

    }
}
