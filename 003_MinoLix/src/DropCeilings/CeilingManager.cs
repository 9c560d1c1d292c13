/*
 * Keeps one shared list of DropCeiling objects with no nulls or repeats. Callers can add ceilings
 * one at a time or in bulk, remove one, clear them all, or remove or collect the ceilings whose
 * AttachRoom equals a given room. AttachRoom is compared with ==.
 */
using MinoLix.Core;
using MinoLix.Game.HouseManager;
using System.Collections.Generic;

namespace MinoLix.DropCeilings
{
    class CeilingManager : TSingleton<CeilingManager>
    {
        List<DropCeiling> m_ceilings = new List<DropCeiling>();

        public void AddCeiling(DropCeiling ceil)
        {
            // Null entries and ceilings already in the list are skipped, so each ceiling is held
            // at most once.
            if (ceil == null || m_ceilings.Contains(ceil))
            {
                return;
            }

            m_ceilings.Add(ceil);
        }

        public void AddCeilings(IList<DropCeiling> ceils)
        {
            if (ceils == null)
            {
                return;
            }

            for (int index = 0; index < ceils.Count; ++index)
            {
                AddCeiling(ceils[index]);
            }
        }

        public void RemoveCeiling(DropCeiling ceil)
        {
            m_ceilings.Remove(ceil);
        }

        public void RemoveAll()
        {
            // There is no increment: each RemoveAt(0) shifts the rest down and shrinks Count, so
            // the loop ends when the list is empty.
            for(int i=0; i<m_ceilings.Count;)
            {
                m_ceilings.RemoveAt(i);
            }
        }

        public void RemoveCeilingAtRoom(Room room)
        {
            for (int i = 0; i < m_ceilings.Count; i++)
            {
                if (m_ceilings[i].AttachRoom == room)
                {
                    m_ceilings.RemoveAt(i);
                    // Step back so the element that shifted into slot i is tested too; for
                    // example, adjacent matches at 0 and 1 are both removed.
                    i--;
                }
            }
        }

        public List<DropCeiling> GetCeilingAtOwner(Room room)
        {
            List<DropCeiling> myList = new List<DropCeiling>();
            for(int i = 0; i < m_ceilings.Count; i++)
            {
                if (m_ceilings[i].AttachRoom == room)
                {
                    myList.Add(m_ceilings[i]);
                }
            }
            return myList;
        }
    }

}
