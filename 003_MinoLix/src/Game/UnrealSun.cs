/*
 * Keeps the settings of the scene's directional sun and applies them to the sun GameObject held by
 * GlobalObjectHelper, when that object exists. Colour and intensity setters write to its Light,
 * mark the House dirty and notify observers. The position setter moves the sun and marks dirty
 * only when it exists. AngleX only stores and notifies. SetSun aims the sun and sends the Y-angle
 * event. The ILightWrapper getters feed an export, many as constants, while exclude lists and
 * shadow fields are only stored.
 */
using UnityEngine;
using System.Collections.Generic;
using PritaDex.Exporter;
using PritaDex.Utility;
using MinoLix;
namespace MinoLix.Game
{
	public class UnrealSun : IObserved,ILightWrapper {

		public struct UnrealSunParameters
		{
			public float            AngleX;
			public float            AngleY;
			public Color32          SunColor;
			public float            Intensity;
			public Vector3          Position;
			public bool             IsActive;
		};
		/// <summary>
		/// Kept free of duplicates by AddObserver; notified in insertion order.
		/// </summary>
		protected List<IObserver> m_Observers = new List<IObserver>();
		/// <summary>
		/// These export settings are only returned by getters and never touch the Unity Light.
		/// </summary>
		public byte IsCastShadows = 1;
		public int ShadowGenerator = 5;
		public float Hotspot = 5000;
		public float FallOff = 5000;
		public int ConeShape = 1;
		/// <summary>
		/// The name list and the index list are stored separately; nothing here converts one to the
		/// other.
		/// </summary>
		public List<string> m_ExecludeNameList = new List<string>();
		private  List<int> ExecludeIndexList = new List<int>();
		/// <summary>
		/// Forced onto the y of the sun position and of SetSun's look target.
		/// </summary>
		private float Height = 4.0f;
		/// <summary>
		/// Starts as opaque white with intensity 0.7 and a 45-degree X angle.
		/// </summary>
		Color m_Color = new Color32((byte)255 , (byte)255 ,(byte)255 ,(byte)255);
		float m_Intensity = 0.7f;
		Vector3 m_vPos = Vector3.zero;
		float m_AngleX = 45;
		float m_AngleY;
		bool m_IsLightOn;
		float m_Range ;
		/// <summary>
		/// Updates the Light before notifying, so observers read the new colour from the scene.
		/// </summary>
		public Color SunColor
		{
			get
			{
				return m_Color;
			}
			set
			{
				m_Color = value;
				SetSunColor(m_Color);
				Notify(new UnrealSunColorEvent());
                MinoLix.Core.TSingleton<HouseManager.House>.Instance().MarkDirty(true);
			}
		}
		public float Intensity 
		{ 
			get {
				return m_Intensity;
			} 
			set {
				m_Intensity = value;
				// The Light gets a quarter of the value, e.g. 0.7 gives 0.175. The getter and
				// GetIntensity return the unscaled 0.7.
				SetSunIntensity(m_Intensity * 0.25f);
				Notify(new UnrealSunIntensityEvent());
                MinoLix.Core.TSingleton<HouseManager.House>.Instance().MarkDirty(true);
			} 
		}
		/// <summary>
		/// With a sun present, y is replaced by Height, so setting (1, 0, 2) stores (1, 4, 2).
		/// Without one, the value is stored as given and nothing is marked dirty.
		/// </summary>
		public Vector3 Postion
    	{
    		get
    		{
				return m_vPos;
    		}	
			set
			{
				m_vPos = value;
				var sunO = GetSun();
				if(null != sunO)
				{
					m_vPos.y = Height;
					sunO.transform.localPosition = m_vPos;
					MinoLix.Core.TSingleton<HouseManager.House>.Instance().MarkDirty(true);
				}
			}	
    	}
		/// <summary>
		/// Only stores and notifies; the rotation uses the angle passed to SetSun instead.
		/// </summary>
		public float AngleX 
		{ 
			get {
				return m_AngleX;
			} 
			set {
				m_AngleX = value;
				Notify(new UnrealSunAngleXEvent());

			} 
		}
		public float AngleY 
		{ 
			get {
				return m_AngleY;
			} 
			set {
				m_AngleY = value;
			
			} 
		}
		public bool IsLightOn
		{ 
			get {
				return m_IsLightOn;
			} 
			set {
				m_IsLightOn = value;
				// Like SetSunActive, this writes through only when the sun exists.
				SetSunActive(m_IsLightOn);
			} 
		}
		/// <summary>
		/// Stored only and reported through GetRange.
		/// </summary>
		public float Range
		{ 
			get {
				return m_Range;
			} 
			set {
				m_Range = value;
			} 
		}

		/// <summary>
		/// Places the sun at the stored position, not at vLookat, and then keeps only the yaw of
		/// the look direction. For example, position (0, 4, 0) and target (3, 0, 4) become target
		/// (3, 4, 4): a yaw of about 36.87 degrees, then Euler(angleX, 36.87, 0).
		/// </summary>
		public void SetSun(float angleX, Vector3 vLookat)
		{
			var sunO = GetSun();
			if(null != sunO)
			{
				vLookat.y = Height;
				sunO.transform.localPosition = m_vPos;
				sunO.transform.localRotation = Quaternion.LookRotation( vLookat - sunO.transform.localPosition , Vector3.up);
				// The pitch is replaced by angleX and roll is zeroed; angleX is not written into
				// m_AngleX.
				sunO.transform.localRotation = Quaternion.Euler(angleX , sunO.transform.localRotation.eulerAngles.y , 0);
                MinoLix.Core.TSingleton<HouseManager.House>.Instance().MarkDirty(true);
				Notify(new UnrealSunAngleYEvent());
			}		
		}

		/// <summary>
		/// Returns null when GlobalObjectHelper has no sun, so callers can skip scene writes.
		/// </summary>
		public GameObject GetSun()
		{
			var go = TSingletonComponent<GlobalObjectHelper>.Instance().m_Sun;
			if(null != go)
			{
				return go;
			}
			return null;
		}

		public void SetSunActive(bool isActive)
		{
			if(GetSun()!= null)
			{
				GetSun().SetActive(isActive);
			}
		}
		public void AddObserver(IObserver observer)
		{
            StaticFuncs.ListAddUnique(ref m_Observers, observer);
		}

		public void RemoveObserver(IObserver observer)
		{
			m_Observers.Remove(observer);
		}

		public  void Notify(ObservedEvent e)
		{
			// Iterates a copy, so an observer may add or remove observers during notification.
			List<IObserver> observers = new List<IObserver>(m_Observers);
			for (int i = 0; i < observers.Count; i++)
				observers[i].OnNotify(this,e);
		}
		void SetSunIntensity(float value)
		{
			var sunO = GetSun();
			if(null != sunO)
			{
				Light light = sunO.GetComponent<Light>();
				light.intensity = value;
			}
		}

		void SetSunColor(Color value)
		{
			var sunO = GetSun();
			if(null != sunO)
			{
				Light light = sunO.GetComponent<Light>();
				light.color = value;
			}
		}
		/// <summary>
		/// Returns 0 rather than the Height field.
		/// </summary>
		public float GetHeight()
		{
			return 0;
		}
		public Color32 GetColor()
		{
			return m_Color;
		}
		public string GetIES()
		{
			return "";
		}
		public float GetIntensity()
		{
			return m_Intensity;
		}
		public LightType GetLightType()
		{
			return LightType.Directional;
		}
		public float GetRange()
		{
			return m_Range;
		}
		public float GetSoftShadowAngle()
		{
			// A fixed soft-shadow angle; nothing in the class can change it.
			return 3.0f;
		}
		public float GetSphereSize()
		{
			return 0;
		}
		public float GetSpotAngle()
		{
			return 0;
		}
		public Transform GetTransform()
		{
			return MinoLix.Game.TSingletonComponent<MinoLix.Game.GlobalObjectHelper>.Instance().m_Sun.transform;
		}	
		
		public float GetWidth()
		{
			return 0;
		}

		public byte GetIsCastShadows()
		{
			return IsCastShadows;
		}

		public int GetShadowGenerator()
		{
			return ShadowGenerator;
		}

		public int GetConeShape()
		{
			return ConeShape;
		}
        public float GetFallOff()
		{
			return FallOff;
		}

		public float GetHotspot()
		{
			return Hotspot;
		}

		/// <summary>
		/// The getters from here on return constants; the class stores no value for them.
		/// </summary>
		public int GetColorMode()
		{
			return 0;
		}

		public float GetContrast()
		{
			return 0;
		}

		public float GetCutoff()
		{
			return 0;
		}

		public float GetEmitLength()
		{
			return 0;
		}

		public int GetEmitLightType()
		{
			return 0;
		}

		public float GetEmitRadius()
		{
			return 0;
		}

		public float GetEmitWidth()
		{
			return 0;
		}

		public float GetIntensityAt()
		{
			return 0;
		}

		public int GetIntensityType()
		{
			return 0;
		}

		public byte GetIsAffectDiffuse()
		{
			return 0;
		}

		public byte GetIsAffectReflections()
		{
			return 0;
		}

		public byte GetIsAffectSpecular()
		{
			return 0;
		}

		public byte GetIsAmbientOnly()
		{
			return 0;
		}

		public byte GetIsDoubleSided()
		{
			return 0;
		}

		public byte GetIsInvisible()
		{
			return 0;
		}

		public byte GetIsNoDecay()
		{
			return 0;
		}

		public byte GetIsSkylightPortal()
		{
			return 0;
		}

		public byte GetIsStoreWithIrradianceMap()
		{
			return 0;
		}

		public float GetShadowBias()
		{
			return 0;
		}

		public float GetSoftenDiffuseEdge()
		{
			return 0;
		}

		public int GetSubdivs()
		{
			return 0;
		}

		public float GetTemperature()
		{
			return 0;
		}

		public int GetUnits()
		{
			return 0;
		}
		/// <summary>
		/// Returns a fresh array, so callers can't change the stored list through it.
		/// </summary>
		public int[] GetExcludeList()
		{
			return ExecludeIndexList.ToArray();
		}
		public void SetExcludeList(List<int> IndexList)
		{
			// Keeps the caller's list itself, so later changes to it show up in GetExcludeList.
			ExecludeIndexList = IndexList;
		}
		public List<string> ExecludeNameList
		{
			get {
        		return m_ExecludeNameList;
    		} 
    		set {
        		m_ExecludeNameList = value;
    		} 
		}

		/// <summary>
		/// Each V-Ray shadow field has a property and a Get method that return the same stored
		/// value.
		/// </summary>
		private byte m_VrayShadows_TransparentShadows = 0;
		public byte VrayShadows_TransparentShadows
		{
			set
			{
				m_VrayShadows_TransparentShadows = value;
			}
			get
			{
				return m_VrayShadows_TransparentShadows;
			}
		}

		public byte GetVrayShadows_TransparentShadows()
		{
			return m_VrayShadows_TransparentShadows;
		}

		/// <summary>
		/// Defaults to a bias of 0.2.
		/// </summary>
		private float m_VrayShadows_Bias = 0.2f;
		public float VrayShadows_Bias
		{
			set
			{
				m_VrayShadows_Bias = value;
			}
			get
			{
				return m_VrayShadows_Bias;
			}
		}

		public float GetVrayShadows_Bias()
		{
			return m_VrayShadows_Bias;
		}

		/// <summary>
		/// Area shadows start on (1) with type 1.
		/// </summary>
		private byte m_VrayShadows_AreaShadow = 1;
		public byte VrayShadows_AreaShadow
		{
			set
			{
				m_VrayShadows_AreaShadow = value;
			}
			get
			{
				return m_VrayShadows_AreaShadow;
			}
		}

		public byte GetVrayShadows_AreaShadow()
		{
			return m_VrayShadows_AreaShadow;
		}

		private int m_VrayShadows_AreaShadowType = 1;
		public int VrayShadows_AreaShadowType
		{
			set
			{
				m_VrayShadows_AreaShadowType = value;
			}
			get
			{
				return m_VrayShadows_AreaShadowType;
			}
		}

		public int GetVrayShadows_AreaShadowType()
		{
			return m_VrayShadows_AreaShadowType;
		}

		/// <summary>
		/// The U, V and W sizes each default to 10.
		/// </summary>
		private float m_VrayShadows_USize = 10.0f;
		public float VrayShadows_USize
		{
			set
			{
				m_VrayShadows_USize = value;
			}
			get
			{
				return m_VrayShadows_USize;
			}
		}

		public float GetVrayShadows_USize()
		{
			return m_VrayShadows_USize;
		}

		private float m_VrayShadows_VSize = 10.0f;
		public float VrayShadows_VSize
		{
			set
			{
				m_VrayShadows_VSize = value;
			}
			get
			{
				return m_VrayShadows_VSize;
			}
		}

		public float GetVrayShadows_VSize()
		{
			return m_VrayShadows_VSize;
		}

		private float m_VrayShadows_WSize = 10.0f;
		public float VrayShadows_WSize
		{
			set
			{
				m_VrayShadows_WSize = value;
			}
			get
			{
				return m_VrayShadows_WSize;
			}
		}

		public float GetVrayShadows_WSize()
		{
			return m_VrayShadows_WSize;
		}

		/// <summary>
		/// Defaults to 8 subdivisions.
		/// </summary>
		private int m_VrayShadows_Subdivs = 8;
		public int VrayShadows_Subdivs
		{
			set
			{
				m_VrayShadows_Subdivs = value;
			}
			get
			{
				return m_VrayShadows_Subdivs;
			}
		}

		/// <summary>
		/// Same value as the VrayShadows_Subdivs property.
		/// </summary>
		public int GetVrayShadows_Subdivs()
		{
			return m_VrayShadows_Subdivs;
		}
	}
}
