/*
 * Undoable replacement of a door or window model with another resource. OnInstantiate takes
 * snapshots of the current drag info, spawn info, part material changes and resource, and reads
 * the new resource from the first argument. Execute swaps the model through
 * SpawnManager.ReplaceModel, scaled so that it keeps the old real size, and records the new state.
 * Undo replays the old path, size and drag info, and Redo replays the recorded new state. Each of
 * the three clears or restores the material changes before ReplaceModel, and each assigns the
 * resource as a DeepCopy, so the instance never holds a stored resource object itself.
 */
using System;
using System.Collections.Generic;
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.Game.WinDoor;
using UnityEngine;
using MinoLix.Tool;
using MinoLix.HUD;
using MinoLix.DatabaseTableObj;
using MinoLix.HSAction;

namespace MinoLix.HSAction
{
    public class Obj3DWinDoorReplaceAction : ActionBase
    {
        protected WinDoorBase m_Instance;
        protected Drag2DInfo m_OldDragInfo;
        protected Drag2DInfo m_NewDragInfo;
        protected SpawnInfo m_OldSpawnInfo;
        protected SpawnInfo m_NewSpawnInfo;

        protected Resource m_OldResource;
        protected Resource m_NewResource;

        /// <summary>
        /// Snapshot of the part material changes taken at instantiation; Undo hands out a new
        /// dictionary built from it, so repeated undos start from the same entries.
        /// </summary>
        protected Dictionary<int, Spawn3DMaterialInfo> m_OldDictChangeMaterialInfo = new Dictionary<int, Spawn3DMaterialInfo>();
        
        public override void OnInstantiate(object obj, params object[] args)
        {
            m_Instance = obj as WinDoorBase;

            Drag2DInfo drag2DInfo = m_Instance.GetDragInfo();
            m_OldDragInfo = new Drag2DInfo(drag2DInfo);
            m_OldSpawnInfo = new SpawnInfo(m_Instance.GetSpawnInfo());

            m_OldDictChangeMaterialInfo = m_Instance.GetDictChangeMaterialInfosCopy();

            if (m_Instance.Resource != null)
            {
                m_OldResource = m_Instance.Resource.DeepCopy() as Resource;
            }
            // Only the first argument is read; with no arguments m_NewResource stays null.
            if (args.Length > 0)
            {
                m_NewResource = args[0] as Resource;
            }
        }

        public override bool Execute()
        {
            var strOldPath = m_OldSpawnInfo.GetAssetPath();
            var strNewPath = m_NewResource.GetAssetPathByLevel();
            // An identical asset path means there is nothing to replace, so Execute returns false.
            if (strOldPath != strNewPath)
            {
                var size = m_NewResource.GetSize();
                var oldRealSize = m_OldSpawnInfo.GetRealSize();
                // Per-axis scale is the old real size divided by the new model size; for example,
                // an old real width of 0.9 and a new width of 1.2 give 0.75.
                var modelScale = new Vector3(oldRealSize.x / size.x, oldRealSize.y / size.y, oldRealSize.z / size.z);

                // The new drag info is built from the live one so its other fields carry over;
                // only scale and size are changed.
                m_NewDragInfo = new Drag2DInfo(m_Instance.GetDragInfo());
                m_NewDragInfo.SetScale(modelScale);
                m_NewDragInfo.SetSize(size);

                // Part material changes are cleared before the swap; Undo restores them from the
                // OnInstantiate snapshot.
                m_Instance.ClearDictChangeMaterialInfos();

                if(TSingleton<SpawnManager>.Instance().ReplaceModel(m_Instance, strNewPath, size, m_NewDragInfo))
                {
                    TSingleton<UIHelper>.Instance().LogMessage("模型已替换！", MessageColor.Black);
                    
                    // Records the path, spawn info and resource of the new model for Redo.
                    m_NewDragInfo.m_strResPath = strNewPath;
                    m_NewSpawnInfo = new SpawnInfo(m_Instance.GetSpawnInfo());
                    m_Instance.Resource = m_NewResource.DeepCopy() as Resource;

                    // The stored and live drag info both take the GUID of the instance's copied
                    // resource, which keeps them in step.
                    m_NewDragInfo.m_resGuid = m_Instance.Resource.Guid;
                    m_Instance.GetDragInfo().m_resGuid = m_Instance.Resource.Guid;

                    return true;
                }
                return false;
            }
            return false;
        }

        public override void Undo()
        {
            if (m_OldDragInfo != null)
            {
                string strAssetPath = m_OldSpawnInfo.GetAssetPath();
                var size = m_OldSpawnInfo.GetSize();
                // A new drag info is built from the stored one, so the stored object itself is
                // never passed to ReplaceModel.
                Drag2DInfo newInfo = new Drag2DInfo(m_OldDragInfo);

                // A new dictionary is passed so that adding or removing entries on the instance
                // leaves the snapshot unchanged.
                m_Instance.SetDictChangeMaterialInfos(new Dictionary<int, Spawn3DMaterialInfo>(m_OldDictChangeMaterialInfo));

                if (TSingleton<SpawnManager>.Instance().ReplaceModel(m_Instance, strAssetPath, size, newInfo))
                {
                    newInfo.m_strResPath = strAssetPath;
                    // With no recorded old resource, the instance keeps its current resource and
                    // drag GUID.
                    if (m_OldResource != null)
                    {
                        m_Instance.Resource = m_OldResource.DeepCopy() as Resource;
                        m_Instance.GetDragInfo().m_resGuid = m_Instance.Resource.Guid;
                    }
                    TSingleton<UIHelper>.Instance().LogMessage("模型已替换！", MessageColor.Black);
                }
            }
        }

        public override void Redo()
        {
            if (m_NewDragInfo != null)
            {
                string strAssetPath = m_NewSpawnInfo.GetAssetPath();
                var size = m_NewSpawnInfo.GetSize();

                Drag2DInfo newInfo = new Drag2DInfo(m_NewDragInfo);

                // Matches Execute: the new model starts with no part material changes.
                m_Instance.ClearDictChangeMaterialInfos();

                if (TSingleton<SpawnManager>.Instance().ReplaceModel(m_Instance, strAssetPath, size, newInfo))
                {
                    newInfo.m_strResPath = strAssetPath;

                    // A fresh deep copy on every redo leaves m_NewResource untouched by later
                    // edits to the instance.
                    m_Instance.Resource = m_NewResource.DeepCopy() as Resource;
                    m_Instance.GetDragInfo().m_resGuid = m_Instance.Resource.Guid;

                    TSingleton<UIHelper>.Instance().LogMessage("模型已替换！", MessageColor.Black);
                }
            }
        }
    }
}
