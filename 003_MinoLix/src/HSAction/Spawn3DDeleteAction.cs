/*
 * Deletes a batch of spawned objects and restores them with their links. OnInstantiate clears the
 * selection and, for each object kept, records in three parallel lists at the same index the
 * object, the object it is attached to, and its children. Execute and Redo cut those links and
 * delete; Undo reattaches each object to its parent and its children to it, recovers it, and then
 * hides it again when the house is set to hide that kind of object, logging a message. Redo runs
 * the same visibility check after deleting.
 */
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.HUD;
using MinoLix.Tool;
using System.Collections.Generic;

namespace MinoLix.HSAction
{
    public class Spawn3DDeleteAction : ActionBase
    {
        /// <summary>
        /// m_DeletedObjs, m_Attaches and m_lstChildren always grow together, so index i in one
        /// matches index i in the others.
        /// </summary>
        protected List<Spawn3D> m_DeletedObjs = new List<Spawn3D>();
        protected List<Spawn3D> m_Attaches = new List<Spawn3D>();
        /// <summary>
        /// Children recorded per deleted object, reattached by Reconnect on Undo.
        /// </summary>
        protected List<List<Spawn3D>> m_lstChildren = new List<List<Spawn3D>>();

        public override void OnInstantiate(object obj, params object[] args)
        {
            TSingleton<SelectionManager>.Instance().Clear();
            List<Spawn3D> lstTemp = obj as List<Spawn3D>;
            // obj must be a List<Spawn3D>; null entries and window or door objects (WinDoorBase)
            // are skipped and not deleted.
            for (int i = 0; i < lstTemp.Count; i++)
            {
                Spawn3D spawnTemp = lstTemp[i];
                if (spawnTemp == null)
                    continue;
                if (spawnTemp is Game.WinDoor.WinDoorBase)
                    continue;
                Spawn3D attached = spawnTemp.GetAttached();
                m_Attaches.Add(attached);
                m_lstChildren.Add(spawnTemp.Children);
                m_DeletedObjs.Add(spawnTemp);
            }
        }

        /// <summary>
        /// Removes the object from its parent and detaches all its children, so deleting it leaves
        /// no link pointing at it.
        /// </summary>
        private void Disconnect(Spawn3D src)
        {
            src.TryAttach(null);
            src.DetachAll();
        }

        /// <summary>
        /// Restores the link to the recorded parent, which may be null, and reattaches each
        /// recorded non-null child to src.
        /// </summary>
        private void Reconnect(Spawn3D src, Spawn3D parent, List<Spawn3D> children)
        {
            src.TryAttach(parent);
            for (int i = 0; i < children.Count; i++)
            {
                if (children[i] != null)
                    children[i].TryAttach(src);
            }
        }

        public override bool Execute()
        {
            int success = 0;
            TSingleton<SelectionManager>.Instance().Clear();
            for (int i = 0; i < m_DeletedObjs.Count; i++)
            {
                var spawnTemp = m_DeletedObjs[i];
                if (spawnTemp != null)
                {
                    Disconnect(spawnTemp);
                    spawnTemp.DeleteMe();
                    success++;

                }
            }
            // True when at least one object was deleted.
            return success > 0;
        }

        public override void Undo()
        {
            for (int i = 0; i < m_DeletedObjs.Count; i++)
            {
                if (m_DeletedObjs[i] != null)
                {
                    // Links are restored before Recover.
                    Reconnect(m_DeletedObjs[i], m_Attaches[i], m_lstChildren[i]);
                    m_DeletedObjs[i].Recover();
                    PlaceType eType = m_DeletedObjs[i].GetSpawnInfo().GetPlaceType();
                    // DropCeiling and Ceiling are checked by place type, and the furniture check
                    // applies only to other place types. When the matching house flag is off, the
                    // recovered object is hidden with ShowMe(false), or for furniture its root
                    // GameObject is deactivated, so it matches what the house shows.
                    if (eType == PlaceType.DropCeiling)
                    {
                        bool isShowDropCeiling = TSingleton<Game.HouseManager.House>.Instance().IsShowDropCeiling;
                        if (!isShowDropCeiling)
                        {
                            m_DeletedObjs[i].ShowMe(isShowDropCeiling);
                            TSingleton<Tool.UIHelper>.Instance().LogMessage("吊顶已经撤销", MessageColor.Black);
                        }
                    }
                    else if (eType == PlaceType.Ceiling)
                    {
                        bool isShowCeiling = TSingleton<Game.HouseManager.House>.Instance().IsShowCeiling;
                        if (!isShowCeiling)
                        {
                            m_DeletedObjs[i].ShowMe(isShowCeiling);
                            TSingleton<Tool.UIHelper>.Instance().LogMessage("灯饰已经撤销", MessageColor.Black);
                        }
                    }
                    else if (m_DeletedObjs[i] is Furniture)
                    {
                        bool isShowFurniture = TSingleton<Game.HouseManager.House>.Instance().IsShowFurniture;
                        if (!isShowFurniture)
                        {
                            m_DeletedObjs[i].GetRoot().SetActive(isShowFurniture);
                            TSingleton<Tool.UIHelper>.Instance().LogMessage("家具已经撤销", MessageColor.Black);
                        }
                    }
                }
            }
        }

        public override void Redo()
        {
            for (int i = 0; i < m_DeletedObjs.Count; i++)
            {
                if (m_DeletedObjs[i] != null)
                {
                    Disconnect(m_DeletedObjs[i]);
                    m_DeletedObjs[i].DeleteMe();

                    // Same visibility check as Undo, run after the object is deleted.
                    PlaceType eType = m_DeletedObjs[i].GetSpawnInfo().GetPlaceType();
                    if (eType == PlaceType.DropCeiling)
                    {
                        bool isShowDropCeiling = TSingleton<Game.HouseManager.House>.Instance().IsShowDropCeiling;
                        if (!isShowDropCeiling)
                        {
                            m_DeletedObjs[i].ShowMe(isShowDropCeiling);
                            TSingleton<Tool.UIHelper>.Instance().LogMessage("吊顶已经恢复", MessageColor.Black);
                        }
                    }
                    else if (eType == PlaceType.Ceiling)
                    {
                        bool isShowCeiling = TSingleton<Game.HouseManager.House>.Instance().IsShowCeiling;
                        if (!isShowCeiling)
                        {
                            m_DeletedObjs[i].ShowMe(isShowCeiling);
                            TSingleton<Tool.UIHelper>.Instance().LogMessage("灯饰已经恢复", MessageColor.Black);
                        }
                    }
                    else if (m_DeletedObjs[i] is Furniture)
                    {
                        bool isShowFurniture = TSingleton<Game.HouseManager.House>.Instance().IsShowFurniture;
                        if (!isShowFurniture)
                        {
                            m_DeletedObjs[i].GetRoot().SetActive(isShowFurniture);
                            TSingleton<Tool.UIHelper>.Instance().LogMessage("家具已经恢复", MessageColor.Black);
                        }
                    }
                }
            }
        }
    }
}
