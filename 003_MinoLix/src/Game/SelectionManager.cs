/*
 * Tracks the current selection as a single Spawn3D reference, which is either one object or an
 * ObjectGroupTemplate whose Children form a multi-selection. Select chooses between replacing,
 * toggling or growing that selection, depending on the Ctrl key and the rect-select flag.
 * SelectPure marks the object, shows its assist axis and observes it. Selected objects report back
 * through OnNotify, which re-selects or removes them. Every SelectMe call is wrapped in
 * RemoveObserver/AddObserver, so any event it raises does not loop back into OnNotify.
 */
using System;
using System.Collections.Generic;
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.Game.State;
using MinoLix.UI;
using UnityEngine;

namespace MinoLix.Game
{
	public class SelectionManager : TSingleton<SelectionManager>, IObserver
	{
		/// <summary>
		/// Holds null, one object, or a group that acts as the container of a multi-selection.
		/// </summary>
		private Spawn3D m_Selected = null;
		/// <summary>
		/// When true, Select keeps the existing selection, just as it does while Ctrl is held.
		/// </summary>
		private bool m_IsRectSelecte = false;

		public void SetRectSelecte( bool isRect)
		{
			m_IsRectSelecte = isRect;
		}
		public List<Spawn3D> Selected
		{
			get
			{
				List<Spawn3D> result = new List<Spawn3D>();
				// For a group the result is its Children; otherwise it is a new list of zero or
				// one item.
				if (HasMultiSelected)
					result = (m_Selected as ObjectGroupTemplate).Children;
				else
				{
					if (m_Selected != null)
						result.Add(m_Selected);
				}
				return result;
			}
		}

		public bool HasSingleSelected
		{
			get { return !HasMultiSelected && m_Selected != null; }
		}

		public bool HasMultiSelected
		{
			get { return m_Selected is ObjectGroupTemplate; }
		}

		public bool NoneObjectSelected
		{
			// Also true for a group that has no children.
			get { return m_Selected == null || Selected.Count <= 0; }
		}

		public bool HasSelectedObject
		{
			get { return m_Selected != null && Selected.Count > 0; }
		}

		public Spawn3D Selected0
		{
			get { return m_Selected; }
		}

		public bool Select(Spawn3D obj3D)
		{
			
			bool keepPreSelectedObj = InputController.Instance().OnCtrlKeyState || m_IsRectSelecte ;

			//recover select state if obj3D was a subset of group
			if (ObjectGroupTemplate.IsObjectGroupItem(obj3D))
			{
				obj3D = obj3D.GetAttached();
				// Forced false so that a click on a group member replaces the selection instead of
				// toggling it.
				keepPreSelectedObj = false;
			}
			

			//filter non-selectable objects first
			if (!IsSelectable(obj3D)) return false;

			if (NoneObjectSelected) //first selected
			{
				SelectPure(obj3D);
				return true;
			}
			
			if (keepPreSelectedObj) //multiple selection?
			{
				// RemoveSelectedObj may collapse a two-member group to its remaining object;
				// SelectPure then re-marks whatever is left, and does nothing if nothing is left.
				if (ObjectIsSelected(obj3D)) //selected obj
				{
					//UnSelect
					RemoveSelectedObj(obj3D);
					obj3D.SelectMe(false);
					SelectPure(m_Selected);
					return true;
				}
				else //non-selected obj
				{
					// Only Furniture or EmLight can join, and only when an object of exactly that
					// type is already selected; with only Furniture selected, Ctrl-clicking an
					// EmLight falls through to return false.
					if (IsMultiSelectable(obj3D) && Contains(obj3D.GetType()))
					{
						List<Spawn3D> children = new List<Spawn3D>();
						
						if (!HasMultiSelected) //create a group from m_Sel to m_Sel+obj3d
						{
							children.Add(m_Selected);
							children.Add(obj3D);
							// The previous object and the new one become children of a new group,
							// which replaces m_Selected.
							m_Selected = ObjectGroupTemplate.QuickInstance(children);
						}
						else //add obj3D to existing group
						{
							ObjectGroupTemplate group = m_Selected as ObjectGroupTemplate;
							
							//if obj3D was a child of group's parent
							if(obj3D.Children.Contains(group))
								group.TryAttach(null);
							
							children = group.Children;
							children.Add(obj3D);
							ObjectGroupTemplate.Instance.UpdateMembers(children);
						}
						SelectPure(m_Selected);
						return true;
					}
				}
			}
			else
			{
				// A plain click on an already selected object keeps the whole current selection,
				// including a group, and still returns true.
				if (!ObjectIsSelected(obj3D))
				{
					Clear();
					SelectPure(obj3D);
				}
				return true;
			}
			
			// Reached when Ctrl-adding an object that cannot join the multi-selection.
			return false;
		}

		public void UnSelect(Spawn3D obj3D)
		{
			if (obj3D != null)
			{
				obj3D.RemoveObserver(this);

				obj3D.SelectMe(false);
				RemoveSelectedObj(obj3D);
				UpdateAssisAxisState(obj3D, false);
				obj3D.AddObserver(this);
			}
		}

		public bool ObjectIsSelected(Spawn3D obj)
		{
			if (HasMultiSelected)
				return (m_Selected as ObjectGroupTemplate).Children.Contains(obj);
			// A null argument never counts as selected.
			return m_Selected == obj && obj != null;
		}

		public void RemoveSelectedObj(Spawn3D obj)
		{
			// When obj is the whole selection, including a group itself, the selection is emptied.
			if (m_Selected == obj) //selected single obj
			{
				if (obj is ObjectGroupTemplate)
				{
					ObjectGroupTemplate.Instance.Unpack();
				}
				m_Selected = null;
				return;
			}

			if (HasMultiSelected)
			{
				ObjectGroupTemplate group = m_Selected as ObjectGroupTemplate;
				List<Spawn3D> children = group.Children;
				if (children.Contains(obj))
				{
					children.Remove(obj);
					// With three members, removing one updates the group to two; removing another
					// leaves one, which becomes m_Selected directly while the group is unpacked.
					if (children.Count == 1) //re-select last obj3d in the obj group
					{
						m_Selected = children[0];
						ObjectGroupTemplate.Instance.Unpack();
						return;
					}
					group.UpdateMembers(children);
				}
			}
		}

		SelectMask m_SelectMask = SelectMask.All;
		public SelectMask SelectMask
		{
			get { return m_SelectMask; }
			set
			{
				m_SelectMask = value;
			}
		}

		public bool Contains(Type type)
		{
			Spawn3D obj3d = Selected.Find(new Predicate<Spawn3D>((test) => { return test.GetType() == type; }));
			// Find returns the first object of exactly this type (subclasses don't match), so only
			// that object's deleted state is checked.
			return obj3d == null || obj3d.IsDeleted() ? false : true;
		}

		private void SelectPure(Spawn3D obj3D)
		{
			if (obj3D != null)
			{
				obj3D.RemoveObserver(this);
				obj3D.SelectMe(true);
				m_Selected = obj3D;
				UpdateAssisAxisState(obj3D, true);
				obj3D.AddObserver(this);
			}
		}

		void IObserver.OnNotify(object sender, ObservedEvent e)
		{
			Spawn3D obj = sender as Spawn3D;
			if (obj == null)
				return;

			// Exact type comparison: subclasses of these events are ignored.
			if (e.GetType() == typeof(Spawn3DSelected))
			{
				// The reporting object replaces m_Selected if the mask allows it; otherwise it is
				// unselected again.
				if (IsSelectable(obj))
					SelectPure(obj);
				else
					UnSelect(obj);
			}
			else if (e.GetType() == typeof(Spawn3DUnselected))
			{
				RemoveSelectedObj(obj);
				UpdateAssisAxisState(obj, false);
			}
		}
		/// <summary>
		/// The assist axis is shown only for a MovableObject placed on the floor while in
		/// ThreeDState; deselecting any MovableObject hides it.
		/// </summary>
		protected void UpdateAssisAxisState(Spawn3D obj, bool bSelect)
		{
            MovableObject mobj = obj as MovableObject;
			if (mobj != null)
			{
				if (!bSelect)
				{
					MoveObjAxisManager.Instance().HideAssisAxis();
					return;
				}
				MinoLix.Game.State.BaseState curState = MinoLix.Game.State.StateManager.Instance().GetCurState();
				if (obj.GetSpawnInfo().GetPlaceType() == PlaceType.Floor
					&& curState is MinoLix.Game.States.ThreeDState)
				{
					MoveObjAxisManager.Instance().ShowAssistAxis(mobj);
				}
			}
		}

		public void Clear()
		{
			if (m_Selected != null)
			{
				MoveObjAxisManager.Instance().HideAssisAxis();
				Axis3D.Instance().HideAxis();

				// For a group this yields its members, so each member is unmarked before the group
				// is unpacked.
				List<Spawn3D> children = Selected;
				for (int i = 0; i < children.Count; i++)
				{
					children[i].RemoveObserver(this);
					children[i].SelectMe(false);
					children[i].AddObserver(this);
				}
				if (HasMultiSelected)
					ObjectGroupTemplate.Instance.Unpack();
				m_Selected = null;
			}
		}

		private bool IsMultiSelectable(Spawn3D obj3D)
		{
			// Exact type match: subclasses of Furniture or EmLight are rejected.
			Type type = obj3D.GetType();

			if (type == typeof(Furniture))
				return true;
			if (type == typeof(EmLight))
				return true;
			return false;
		}

		private bool IsSelectable(Spawn3D obj3D)
		{
			if (obj3D == null || obj3D.SelectAttr == null)
				return false;
			
			// Selectable when the manager's mask and the object's mask share at least one bit; a
			// mask of zero rejects everything.
			return (SelectMask & obj3D.SelectAttr.Mask) != 0;
		}
        [Console]
        public static void listcount()
        {
            List<Spawn3D> selectedList = TSingleton<SelectionManager>.Instance().Selected;
            Debug.Log("slectedlist count==" +  selectedList.Count);
            foreach(Spawn3D info in selectedList)
            {
                Debug.Log("selected name==" + info.GetName());
            }
        }
	}
}
