/*
 * Keeps an undo/redo history of one room's drop-ceiling edits as a list of XML snapshots made by
 * the Room's serializer. m_xmlIndex points at the snapshot currently applied. SetRoom must come
 * before any save or load. TempSave drops any redo tail and appends a new snapshot. Undo, Recover
 * and RecoverToOrigin move the index and reload that snapshot into the room. Each step refreshes
 * the undo and redo buttons on DropCeilingEditView.
 */
using MinoLix.Game.HouseManager;
using MinoLix.UIMgr;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;


namespace MinoLix.DropCeilings
{
    public class DropCeilingXmlDocOperation : MinoLix.Core.TSingleton<DropCeilingXmlDocOperation>
    {
        Room m_Room = null;
        List<XmlDocument> m_lstXmlDocument = new List<XmlDocument>();
        /// <summary>
        /// -1 means the history is empty; the first TempSave moves it to 0, the original state.
        /// </summary>
        int m_xmlIndex = -1;

        public void SetRoom(Room room)
        {
            m_Room = room;
        }

        public bool HasDirty()
        {
            // Dirty means more than one snapshot exists and the current one is not the original.
            return m_xmlIndex != 0 && m_lstXmlDocument.Count > 1;
        }

        public void ClearTempSave()
        {
            m_lstXmlDocument.Clear();
            m_xmlIndex = -1;
            //按钮reset
            SetUnDoBtnInteractable(false);
            SetRecoverBtnInteractable(false);
        }

        public void TempSaveReset()
        {
            ClearTempSave();
            TempSave();
        }

        public void TempSave()
        {
            int index = m_xmlIndex;
            // index stays fixed while the list shrinks, so entries after the current one are
            // removed until it is last. For example, with 5 snapshots and index 2, two removals at
            // position 3 leave 3 snapshots.
            while (index < m_lstXmlDocument.Count - 1)
            {
                m_lstXmlDocument.RemoveAt(m_xmlIndex + 1);
            }
            XmlDocument xmlDoc = new XmlDocument();
            m_Room.SerializeOutDropCeilingDataToDoc(xmlDoc);
            m_lstXmlDocument.Add(xmlDoc);
            // The new snapshot becomes current. Redo is disabled because the tail was just
            // discarded.
            m_xmlIndex++;

            //按钮
            SetUnDoBtnInteractable(m_xmlIndex >= 1);
            SetRecoverBtnInteractable(false);
        }

        void TempLoad()
        {
            m_Room.SerializeInDropCeilingDataFromDoc(m_lstXmlDocument[m_xmlIndex]);

            //按钮控制
            SetUnDoBtnInteractable(m_xmlIndex >= 1);
            SetRecoverBtnInteractable(m_xmlIndex < m_lstXmlDocument.Count - 1);
        }


        public void Undo()
        {
            m_xmlIndex--;
            // Undo at the original state clamps to 0 and reloads that snapshot again.
            if (m_xmlIndex < 0)
            {
                m_xmlIndex = 0;
            }
            TempLoad();
        }

        public void Recover()
        {
            m_xmlIndex++;
            // Redo at the newest snapshot clamps and reloads it.
            if (m_xmlIndex > m_lstXmlDocument.Count - 1)
            {
                m_xmlIndex = m_lstXmlDocument.Count - 1;
            }
            TempLoad();
        }

        public void RecoverToOrigin()
        {
            // Jumps to the first snapshot without discarding later ones, so Recover can still step
            // forward.
            m_xmlIndex = 0;
            TempLoad();
        }

        void SetUnDoBtnInteractable(bool bInteractable)
        {
            Core.TSingleton<UIController>.Instance().GetView<DropCeilingEditView>().ChangeUndoBtn(bInteractable);
        }

        void SetRecoverBtnInteractable(bool bInteractable)
        {
            Core.TSingleton<UIController>.Instance().GetView<DropCeilingEditView>().ChangeRedoBtn(bInteractable);
        }
    }
}
