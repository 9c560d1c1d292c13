/*
 * Packs a set of spawned objects into one new object group. OnInstantiate stores the non-null
 * objects; Execute derives the group's position, size, rotation, place type and owner from them,
 * spawns the ObjectGroup through SpawnManager with the members as its user data and selects it.
 * Undo unpacks and deletes the group; Redo recovers it and reassigns the stored members, so the
 * same group and member list serve every step.
 */
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.HUD;
using MinoLix.Tool;
using System.Collections.Generic;
using UnityEngine;

namespace MinoLix.HSAction
{
    class ObjGroupPackAction : ActionBase
    {
        System.Collections.Generic.List<Spawn3D> m_UnpackedObjs = new System.Collections.Generic.List<Spawn3D>();
        ObjectGroup m_ObjGroup = null;

        public Game.ObjectGroup Inst { get { return m_ObjGroup; } }

        public override void OnInstantiate(object obj, params object[] args)
        {
            System.Collections.Generic.List<Spawn3D> lsttemp = obj as List<Spawn3D>;
            if (lsttemp == null)
                return;
            m_UnpackedObjs.AddRange(lsttemp);
            //remove empty
            m_UnpackedObjs.RemoveAll((test) => { return test == null; });
        }

        public override bool Execute()
        {
            // A group needs at least two members after nulls are dropped.
            if (m_UnpackedObjs.Count < 2)
            {
                return false;
            }
            // Selection and the transform axis are cleared before spawning so the new group can be
            // selected alone.
            TSingleton<SelectionManager>.Instance().Clear();
            TSingleton<Axis3D>.Instance().HideAxis();

            Vector3 approxPos, approxSize;
            Quaternion approxRot;
            PlaceType PlaceType;
            LogicObject owner;
            Game.ObjectGroup.CaculateSpawnInfo(m_UnpackedObjs, out approxPos, out approxSize, out approxRot, out PlaceType, out owner);
            // Empty asset path and unit scale; the group's extent comes from approxSize.
            m_ObjGroup = TSingleton<SpawnManager>.Instance().Spawn<ObjectGroup>(owner, "", approxPos, approxSize, approxRot, Vector3.one, m_UnpackedObjs, PlaceType);
            // A failed spawn returns false before the group is selected.
            if (m_ObjGroup == null)
                return false;
            m_ObjGroup.SelectMe(true);
            TSingleton<UIHelper>.Instance().LogMessage("已打组！", MessageColor.Black);

            return m_ObjGroup != null;
        }

        public override void Undo()
        {
            if(m_ObjGroup != null)
            {
                // Unpack runs before DeleteMe so the members stay in the scene when the group is
                // removed.
                TSingleton<SelectionManager>.Instance().Clear();
                m_ObjGroup.Unpack();
                m_ObjGroup.DeleteMe();
                TSingleton<UIHelper>.Instance().LogMessage("已解组！", MessageColor.Black);
            }
        }

        public override void Redo()
        {
            if(m_ObjGroup != null)
            {
                m_ObjGroup.Recover();
                m_ObjGroup.UpdateMembers(m_UnpackedObjs);
                TSingleton<UIHelper>.Instance().LogMessage("已打组！", MessageColor.Black);
            }
        }

        /// <summary>
        /// True once a group was spawned.
        /// </summary>
        public bool IsEndAction()
        {
            return m_ObjGroup != null;
        }
    }
}
