/*
 * Undoable replacement of a pillar's model with another resource while keeping the pillar's
 * current width, height and length. OnInstantiate takes snapshots of the spawn info and part
 * material changes and reads the new resource from a single argument. Execute replaces the model
 * through SpawnManager.ReplaceModel, records the new spawn info, and swaps ResInfo while keeping
 * the previous one. Undo and Redo replay the old or the new asset path and size, using the
 * pillar's dimensions read at that moment, and restore or clear the material changes first.
 */
using System.Collections.Generic;
using MinoLix.Core;
using MinoLix.DatabaseTableObj;
using MinoLix.Game;
using MinoLix.HUD;
using MinoLix.Tool;
using UnityEngine;
using MinoLix.HSAction;

namespace MinoLix.HSAction
{
    class Spawn3DReplacePillarAction : ActionBase
    {
        protected Pillar m_Instance;
        protected SpawnInfo m_OldSpawnInfo;
        protected SpawnInfo m_NewSpawnInfo;

        protected Resource m_Res;
        protected Resource m_OldRes;

        protected Dictionary<int, Spawn3DMaterialInfo> m_OldDictChangeMaterialInfo = new Dictionary<int, Spawn3DMaterialInfo>();
        
        public override void OnInstantiate(object obj, params object[] args)
        {
            m_Instance = obj as Pillar;
            if (m_Instance == null)
            {
                return;
            }

            m_OldSpawnInfo = new SpawnInfo(m_Instance.GetSpawnInfo());
            
            // Only a call with exactly one argument supplies the resource; any other count leaves
            // m_Res null, and Execute then returns false.
            if (args.Length == 1)
            {
                m_Res = args[0] as Resource;
            }

            m_OldDictChangeMaterialInfo = m_Instance.GetDictChangeMaterialInfosCopy();
        }

        public override bool Execute()
        {
            if (m_Res == null || m_Instance == null)
            {
                return false;
            }
            // An identical asset path means there is nothing to replace.
            if (m_OldSpawnInfo.GetAssetPath() == m_Res.AssetPath)
            {
                return false;
            }

            m_Instance.ClearDictChangeMaterialInfos();

            // The dimensions are read before the replace and passed as the target size in the
            // order width, height, length.
            float height = m_Instance.GetHeight();
            float width = m_Instance.GetWidth();
            float length = m_Instance.GetLength();

            if (TSingleton<SpawnManager>.Instance().ReplaceModel(m_Instance, m_Res.AssetPath, m_Res.GetSize(), new Vector3(width, height, length)))
            {
                TSingleton<UIHelper>.Instance().LogMessage("模型已替换！", MessageColor.Black);
                
                m_NewSpawnInfo = new SpawnInfo(m_Instance.GetSpawnInfo());
                // Keeps the previous resource for Undo before pointing ResInfo at the new one.
                m_OldRes = m_Instance.ResInfo;
                m_Instance.ResInfo = m_Res;

                return true;
            }

            return false;
        }

        public override void Undo()
        {
            string strAssetPath = m_OldSpawnInfo.GetAssetPath();
            Vector3 size = m_OldSpawnInfo.GetSize();

            // The snapshot dictionary itself is handed to the pillar, not a copy of it.
            m_Instance.SetDictChangeMaterialInfos(m_OldDictChangeMaterialInfo);

            // Dimensions are read at undo time, so the old model is fitted to the pillar's present
            // size.
            float height = m_Instance.GetHeight();
            float width = m_Instance.GetWidth();
            float length = m_Instance.GetLength();

            if (TSingleton<SpawnManager>.Instance().ReplaceModel(m_Instance, strAssetPath, size, new Vector3(width, height, length)))
            {
                TSingleton<UIHelper>.Instance().LogMessage("模型已替换！", MessageColor.Black);

                // ResInfo is restored only if the replace succeeded.
                m_Instance.ResInfo = m_OldRes;
            }
        }

        public override void Redo()
        {
            string strAssetPath = m_NewSpawnInfo.GetAssetPath();
            Vector3 size = m_NewSpawnInfo.GetSize();

            m_Instance.ClearDictChangeMaterialInfos();

            float height = m_Instance.GetHeight();
            float width = m_Instance.GetWidth();
            float length = m_Instance.GetLength();

            if (TSingleton<SpawnManager>.Instance().ReplaceModel(m_Instance, strAssetPath, size, new Vector3(width, height, length)))
            {
                TSingleton<UIHelper>.Instance().LogMessage("模型已替换！", MessageColor.Black);
                
                // Records the current resource again before switching, so a later Undo restores
                // it.
                m_OldRes = m_Instance.ResInfo;
                m_Instance.ResInfo = m_Res;
            }
        }
    }
}
