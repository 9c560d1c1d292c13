/*
 * Holds one light group: a name, a creation-time string, a list of EmLight objects, a list of
 * ObjectGroup objects, sun parameters and a layout type. Copy builds a new group field by field,
 * passing each light and object group through its static copy helper. ClearLights calls DeleteMe
 * on every light in the list.
 */
using System.Collections.Generic;

using UnityEngine;

using MinoLix.Game.Main;

namespace MinoLix.Game
{
	public class LightLogicGroup
	{
		public string GroupName
		{
			get { return m_GroupName;}
			set { m_GroupName = value;}
		}

		public string GroupCreateTime
		{
			get { return m_GroupCreateTime;}
			set { m_GroupCreateTime = value;}
		}
		
		 /// <summary>
		 /// HSLights and HSLightObjectGroup have no setters, so callers, Copy included, fill these
		 /// lists in place with Add.
		 /// </summary>
		 public List<EmLight> HSLights
		{
			get { return m_HSLights; }
		}
		
        public UnrealSun.UnrealSunParameters UnrealSun
        {
            get{ return m_UnrealSun;}
            set { m_UnrealSun = value; }
        }

        public LightsAutoLayout.LightsLayoutType OperationType
        {
            get { return m_OperationType; }
            set { m_OperationType = value; }
        }

        public List<ObjectGroup> HSLightObjectGroup
        {
            get { return m_lstHSLightObjectGroup; }
        }



		public void ClearLights()
		{
			for (int i = 0; i < m_HSLights.Count;i++ )
			{
				m_HSLights[i].DeleteMe();
			}
		}

		public LightLogicGroup Copy()
		{
			LightLogicGroup newSet = new LightLogicGroup();
			newSet.GroupName = this.GroupName;
			newSet.GroupCreateTime = this.GroupCreateTime;
			for (int i = 0; i < this.HSLights.Count; ++i)
			{
				EmLight newLight = EmLight.CopyLights(this.HSLights[i]);
				newSet.HSLights.Add(newLight);
				newLight.DeleteMe();
			}
			
			for (int i = 0; i < this.HSLightObjectGroup.Count; ++i)
			{
				ObjectGroup newObjectGroup = ObjectGroup.CopyObjectGroup(this.HSLightObjectGroup[i]);
				newSet.HSLightObjectGroup.Add(newObjectGroup);
				newObjectGroup.DeleteMe();
			}

			// Sun parameters and layout type are assigned directly, not passed through a copy
			// helper.
			newSet.UnrealSun = this.UnrealSun;
			newSet.OperationType = this.OperationType;
			return newSet;
		}
	   
		/// <summary>
		/// Both strings start empty, so a new group never has a null name or time.
		/// </summary>
		private string m_GroupName = "";
		private string m_GroupCreateTime = "";
		private UnrealSun.UnrealSunParameters m_UnrealSun = default;
		private List<EmLight> m_HSLights = new List<EmLight>();
		private LightsAutoLayout.LightsLayoutType m_OperationType;
		private List<ObjectGroup> m_lstHSLightObjectGroup = new List<ObjectGroup>();
	}
}
