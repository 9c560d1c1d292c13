/*
 * Records the creation of one spawned object for undo. OnInstantiate stores the owner, Spawn
 * creates the object under it and keeps it, OnEnd notes what it is attached to, and Undo and Redo
 * delete and recover that same object.
 */
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.Tool;
using UnityEngine;

namespace MinoLix.HSAction
{
    public class Spawn3DCreateAction : ActionBase
    {
        /// <summary>
        /// 在这里进行模板实例,克隆对象创建
        /// </summary>
        protected Spawn3D m_Instance = null;
        private MinoLix.LogicObject m_Owner = null;
        private Spawn3D m_AttachObj = null;

        /// <summary>
        /// 初始化无实际动作
        /// </summary>
        public override void OnInstantiate(object obj, params object[] args)
        {
            m_Owner = obj as LogicObject;
        }

        public override void OnEnd()
        {
            base.OnEnd();

            // Recorded at the end of the action so Redo can reattach the object to what it was
            // attached to then.
            if (m_Instance != null)
                m_AttachObj = m_Instance.GetAttached();
        }

        /// <summary>
        /// 删除实例
        /// </summary>
        public override void Undo()
        {
            TSingleton<SelectionManager>.Instance().Clear();
            if (m_Instance != null)
            {
                // Detach first so the deleted object leaves no link to its attachment.
                m_Instance.TryAttach(null);
                m_Instance.DeleteMe();
            }
        }

        /// <summary>
        /// 重新创建实例
        /// </summary>
        public override void Redo()
        {
            if(m_Instance != null)
            {
                // Recover runs before TryAttach, so the attach is made on the live object.
                m_Instance.Recover();
                m_Instance.TryAttach(m_AttachObj);
            }
        }

        /// <summary>
        /// Uses the owner from OnInstantiate; each call replaces m_Instance, so only the last
        /// spawned object is undone.
        /// </summary>
        public T Spawn<T>(string path,Vector3 vSize,Vector3 vPos,Quaternion vRot,Vector3 vScale,object userdata = null,PlaceType eType = PlaceType.Floor) where T:Spawn3D
        {
            m_Instance = Game.Spawn3D.Spawn<T>(m_Owner, path,vSize, vPos, vRot, vScale, userdata, eType);
            return m_Instance as T;
        }
    }
}
