/*
 * Wraps one placed scene item in a Unity GameObject and keeps a SpawnInfo record of its position,
 * rotation, scale, size and place type; the getters fall back to that record whenever no
 * GameObject exists. The lifecycle runs in order: OnInstantiated creates the root, StartLoading
 * can parent a placeholder, and OnMeshInited swaps in the loaded model, builds the material table,
 * reapplies saved overrides, gathers colliders and registers with OccCullingMgr. Parent and child
 * links make moves, rotations, pickability and notification flags spread down the hierarchy.
 * Per-part material overrides live in a dictionary keyed by material-table index, which is
 * serialized to XML. Bounds and corner points come from SpawnInfo, shaped by the pivot kind that
 * the place type selects.
 */
using MinoLix.CameraMgr;
using MinoLix.Core;
using MinoLix.DataMgr;
using MinoLix.HUD;
using MinoLix.Network;
using MinoLix.ResManager;
using MinoLix.Tool;
using PritaDex.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;

namespace MinoLix.Game
{
	/// <summary>
	/// Base class for spawned 3D items. Subclasses override the move hooks, the On*Changed hooks
	/// and the lifecycle callbacks; SpawnManager creates instances through the static Spawn
	/// helpers.
	/// </summary>
	public class Spawn3D : Object3D
	{
		/// <summary>
		/// Coroutine handle stored by SetSpawnCoroutine so that StopSpawnCoroutine can stop it on
		/// SystemManager, the component that runs these coroutines.
		/// </summary>
		protected Coroutine m_SpawnCoroutine = null;
		/// <summary>
		/// Root object created in OnInstantiated. It is null before that and after ForceDestroy,
		/// and most methods return early or fall back to m_SpawnInfo while it is null.
		/// </summary>
		protected GameObject m_GameObject = null;
		/// <summary>
		/// Loaded model, parented under the root by OnMeshInited. StartLoading and a later
		/// OnMeshInited destroy it before replacing it.
		/// </summary>
		protected GameObject m_MeshRoot = null;
		/// <summary>
		/// Placeholder shown while the model loads. It is fetched once and reused across
		/// StartLoading calls, then destroyed when the first mesh arrives.
		/// </summary>
		protected GameObject m_LoadingObject = null;
		protected bool m_bMeshInited = false;
		protected bool m_bIsReplace = false;
		/// <summary>
		/// True while CullingMe has moved the object onto a culling layer; RecoverCulling clears
		/// it.
		/// </summary>
		protected bool m_bIsCulling = false;

		/// <summary>
		/// Returns the live dictionary, not a copy. Whatever callers put here decides which arrays
		/// SetSelectedMats outlines and which SetUnselectedMats restores.
		/// </summary>
		public Dictionary<Renderer, Material[]> RendererMaterials { get { return m_tmpRendererMaterials; } }

		/// <summary>
		/// Builds a new map on every read, from override index to the name of the Unity material
		/// inside each override.
		/// </summary>
		public Dictionary<int, string> DictChangeMaterialsName
		{
			get
			{
				Dictionary<int, string> dictPartMats = new Dictionary<int, string>();
				foreach (KeyValuePair<int, Spawn3DMaterialInfo> kvp in m_dictChangeMaterialInfo)
				{
					dictPartMats[kvp.Key] = kvp.Value.Material.material.name;
				}
				return dictPartMats;
			}
		}

		public bool IsShow
		{
			// Plain flag. Setting it does not change whether the GameObject is active; ShowMe does
			// both.
			get { return m_IsShow; }
			set { m_IsShow = value; }
		}

		public bool IsMeshInited
		{
			get { return m_bMeshInited; }
		}

		/// <summary>
		/// Gates the Spawn3DMeshInited notification sent from OnMeshInited.
		/// </summary>
		public bool IsNotifyMeshInited
		{
			get { return m_bNotifyMeshInited; }
			set { m_bNotifyMeshInited = value; }
		}

		/// <summary>
		/// Gates the select and unselect notifications. ChangeMaterialPure turns it off while it
		/// deselects and reselects.
		/// </summary>
		public bool IsNotifySelected
		{
			get { return m_bNotifySelected; }
			set { m_bNotifySelected = value; }
		}

		/// <summary>
		/// 选中属性
		/// </summary>
		public SelectionAttribute SelectAttr
		{
			get { return m_SelectAttribute; }
			private set { m_SelectAttribute = value; }
		}
		/// <summary>
		/// Filled once in the constructor. It is null when the runtime class carries no
		/// SelectionAttribute.
		/// </summary>
		SelectionAttribute m_SelectAttribute = null;
		public List<Spawn3D> Children
		{
			// Returns a snapshot. DetachAll and other loops change m_Children through the Parent
			// setter while they iterate, which would break enumeration over the live list.
			get { return new List<Spawn3D>(m_Children); }
		}

		public int ChildrenCount
		{
			get { return m_Children.Count; }
		}

		public Spawn3D Parent
		{
			get { return m_Parent; }
			// Keeps both sides consistent: the object is removed from the old parent's list and
			// added once, without duplicates, to the new parent's list. Assigning null only
			// detaches.
			private set
			{
				if (m_Parent != null)
				{
					m_Parent.m_Children.Remove(this);
				}
				m_Parent = value;
				if (m_Parent != null)
				{
					StaticFuncs.ListAddUnique(ref m_Parent.m_Children, this);
				}
			}
		}
		Spawn3D m_Parent = null;

		/// <summary>
		/// Floor-pivot types have their box from local y=0 up to size.y, centred in x and z.
		/// </summary>
		public static bool IsFloorPivot(PlaceType eType)
		{
			switch (eType)
			{
				case PlaceType.Floor:
				case PlaceType.DoorAndWindow:
				case PlaceType.Pillar:
					return true;
			}
			return eType == PlaceType.HandRail;
		}

		public static bool IsWallPivot(PlaceType eType)
		{
			return eType == PlaceType.Wall;
		}

		public static bool IsCeilingPivot(PlaceType eType)
		{
			// Ceiling-pivot types hang downward, from local y=-size.y up to 0.
			return eType == PlaceType.Ceiling || eType == PlaceType.DropCeiling;
		}

		/// <summary>
		/// Everything the other three predicates reject. Because those three sets are disjoint,
		/// each PlaceType satisfies exactly one of the four predicates.
		/// </summary>
		public static bool IsCenterPivot(PlaceType eType)
		{
			return !IsFloorPivot(eType) && !IsWallPivot(eType) && !IsCeilingPivot(eType);
		}

		/// <summary>
		/// Name markers parsed by InitMaterialArray, as in "chair_submesh_2_part_0", to group split
		/// renderers into one material part.
		/// </summary>
		const string SUBMESHTAG = "_submesh_";
		const string MESHPARTTAG = "_part_";
		/// <summary>
		/// Saved transform, size and asset path. It is the source for the bounds methods and the
		/// fallback for the getters when no root exists.
		/// </summary>
		protected SpawnInfo m_SpawnInfo = new SpawnInfo();
		/// <summary>
		/// Colliders under the loaded child, collected by UpdateColliders and toggled by
		/// UpdateCollidersEnable.
		/// </summary>
		protected List<Collider> m_lstCollider = new List<Collider>();
		protected bool m_bNotifyMeshInited = true;
		protected bool m_bNotifySelected = true;
		/// <summary>
		/// Gates the move and rotate notifications. The IsNotifyAction setter pushes it down to all
		/// descendants.
		/// </summary>
		bool m_bNotifyAction = true;
		protected bool m_bValid = true;

		/// <summary>
		/// Shadow state currently applied to the renderers. UpdateShadow compares it with
		/// m_bWillEnableShadow on each Tick.
		/// </summary>
		protected bool m_bEnableShadow = true;
		/// <summary>
		/// Requested shadow state. It only takes effect on the first Tick after a mesh exists.
		/// </summary>
		protected bool m_bWillEnableShadow = true;
		/// <summary>
		/// 允许修改材质
		/// </summary>
		protected bool m_bOpenMaterialChange = true;
		protected bool m_bIsPickable = true;
		private List<Spawn3D> m_Children = new List<Spawn3D>();

		/// <summary>
		/// Layer that RecoverCulling restores. CullingMe overwrites the initial culling-layer value
		/// with the real layer before any restore can happen.
		/// </summary>
		protected int m_OrigionLayer = LayerMask.NameToLayer("OccCulling");

		/// <summary>
		/// Default material per part. A part's index in this list is the "part index" used by
		/// overrides, hit tests, serialization and Spawn3DMaterialChange.
		/// </summary>
		protected List<Spawn3DMaterialInfo> m_lstMaterialInfo = new List<Spawn3DMaterialInfo>();
		/// <summary>
		/// Overrides keyed by part index. Only parts whose material differs from the default have
		/// an entry.
		/// </summary>
		protected Dictionary<int, Spawn3DMaterialInfo> m_dictChangeMaterialInfo = new Dictionary<int, Spawn3DMaterialInfo>();

		protected Dictionary<Renderer, Material[]> m_tmpRendererMaterials = new Dictionary<Renderer, Material[]>();

		protected Dictionary<int, string> m_dictChangeMaterialsName = new Dictionary<int, string>();

		private bool m_IsShow = true;

		public Spawn3D()
		{
			// Reads the attribute from the runtime type, so each subclass gets its own
			// SelectionAttribute rather than one from Spawn3D.
			SelectAttr = Attribute.GetCustomAttribute(GetType(), typeof(SelectionAttribute)) as SelectionAttribute;
		}

		public SpawnInfo GetSpawnInfo() { return m_SpawnInfo; }

		/// <summary>
		/// 剔除死亡三维对象
		/// </summary>
		public virtual void CullingMe()
		{
			// Objects without a root, and objects parented to a WinDoorBase, are never culled.
			if (m_GameObject == null || Parent is MinoLix.Game.WinDoor.WinDoorBase)
				return;
			int origionLayer = m_GameObject.layer;
			var cullingLayer = LayerMask.NameToLayer("OccCulling");
			// HandrailPillar objects go to a culling layer of their own instead of the shared one.
			if (this is HandrailPillar)
				cullingLayer = LayerMask.NameToLayer("HandleRailOccCulling");
			// The current layer is saved only when it actually changes. A second CullingMe call
			// therefore cannot overwrite the saved layer with the culling layer.
			if (origionLayer != cullingLayer)
			{
				m_bIsCulling = true;
				m_OrigionLayer = origionLayer;
				SetLayer(m_GameObject, cullingLayer);
			}
		}

		/// <summary>
		/// 恢复剔除死亡三维对象
		/// </summary>
		public virtual void RecoverCulling()
		{
			if(m_GameObject != null && m_bIsCulling)
			{
				m_bIsCulling = false;
				// The flag is cleared either way, but a deleted object stays on the culling layer.
				if (!m_bDeleteMe)
				{
					SetLayer(m_GameObject, m_OrigionLayer);
				}
			}
		}

		public override void DeleteMe()
		{
			// Deletion only deactivates the root, so Recover can bring the same GameObject back.
			base.DeleteMe();
			if (m_GameObject != null)
				m_GameObject.SetActive(false);
		}

		public override void Recover()
		{
			base.Recover();
			if (m_GameObject != null)
				m_GameObject.SetActive(true);
		}

		public virtual Vector3 GetAbsScale()
		{
			if (m_GameObject != null)
			{
				// Negative scale components are folded to positive; for example a scale of
				// (-1,2,1) gives (1,2,1).
				float x = Mathf.Abs(m_GameObject.transform.localScale.x);
				float y = Mathf.Abs(m_GameObject.transform.localScale.y);
				float z = Mathf.Abs(m_GameObject.transform.localScale.z);
				return new Vector3(x, y, z);
			}
			return m_SpawnInfo.GetAbsScale();
		}

		/// <summary>
		/// 设置大小
		/// </summary>
		/// <param name="vScale"></param>
		public virtual void SetScale(Vector3 vScale)
		{
			// Does nothing without a root, so SpawnInfo keeps its old scale in that case. Unlike
			// position and rotation, the scale is not passed on to children, and the Scaled
			// notification ignores IsNotifyAction.
			if (null == m_GameObject)
				return;

			m_GameObject.transform.localScale = vScale;
			m_SpawnInfo.SetScale(vScale);
			Notify(new Spawn3DScaled());
			OnScaleChanged();
		}

		public virtual Vector3 GetScale()
		{
			if (m_GameObject != null)
				return m_GameObject.transform.localScale;
			return m_SpawnInfo.GetScale();
		}

		public void SetPosition(Vector3 vPos)
		{
			if (null == m_GameObject)
				return;

			// The delta is taken before the root moves, and every child shifts by it recursively.
			// For example, moving the parent from (0,0,0) to (1,0,2) takes a child at (3,0,0) to
			// (4,0,2).
			Vector3 deltaPos = vPos - m_GameObject.transform.position;
			var children = Children;
			for (int i = 0; i < children.Count; ++i)
			{
				children[i].SetPosition(children[i].GetPosition() + deltaPos);
			}

			m_GameObject.transform.position = vPos;
			m_SpawnInfo.SetPosition(vPos);
			// Subscribers hear about the move only while IsNotifyAction is set, though
			// OnPositionChanged still runs.
			if (IsNotifyAction)
				Notify(new Spawn3DMoved());
			OnPositionChanged();
		}

		public Vector3 GetPosition()
		{
			if (m_GameObject != null)
				return m_GameObject.transform.position;
			return m_SpawnInfo.GetPosition();
		}

		/// <summary>
		/// 设置朝向
		/// </summary>
		/// <param name="qDest"></param>
		public virtual void SetRotation(Quaternion qDest)
		{
			if (null == m_GameObject)
				return;
			Quaternion qCurrent = GetRotation();
			// The delta rotation carries the current orientation onto qDest. Each child's offset
			// from this object's position is rotated by it and the child's own rotation is
			// premultiplied. For example, with the current rotation at identity and qDest at 90°
			// about Y, a child at +(1,0,0) moves to +(0,0,-1).
			Quaternion qDelta = qDest * Quaternion.Inverse(qCurrent);
			Vector3 ptRotCenter = GetPosition();
			var children = Children;
			for (int i = 0; i < children.Count; ++i)
			{
				Spawn3D childObject = children[i];
				Vector3 ptChildPos = childObject.GetPosition();
				Quaternion qChildRot = childObject.GetRotation();
				Vector3 ptChildRelativePos = qDelta * (ptChildPos - ptRotCenter);
				Vector3 ptNewChildPos = ptChildRelativePos + ptRotCenter;
				// The child is moved first so that its own recursive SetRotation turns the
				// grandchildren about the child's new position.
				childObject.SetPosition(ptNewChildPos);
				Quaternion qNewChildRot = qDelta * qChildRot;
				childObject.SetRotation(qNewChildRot);
			}

			m_GameObject.transform.rotation = qDest;
			m_SpawnInfo.SetRotation(qDest);
			if (IsNotifyAction)
				Notify(new Spawn3DRotated());
			OnRotationChanged();
		}

		public void SetRotation(float fAngle, Vector3 vAxis)
		{
			if (null == m_GameObject)
				return;
			Quaternion qNewRotation = Quaternion.AngleAxis(fAngle, vAxis);
			Quaternion qCurrentRotation = GetTransform().rotation;
			// Premultiplying applies the angle about a world-space axis, on top of the current
			// orientation.
			Quaternion qDest = qNewRotation * qCurrentRotation;
			SetRotation(qDest);
		}

		public Quaternion GetRotation()
		{
			if (m_GameObject != null)
				return m_GameObject.transform.rotation;
			return m_SpawnInfo.GetRotation();
		}

		/// <summary>
		/// The drag steps MonoActor runs. A plain spawn refuses to move; MovableObject moves.
		/// </summary>
		public virtual bool OnMoveBegin(Ray initRay, Vector3 vHit)
		{
			return false;
		}

		public virtual bool OnMoving()
		{
			return false;
		}

		public virtual void OnMoveEnd()
		{
		}

		public Transform GetTransform()
		{
			if (m_GameObject != null)
				return m_GameObject.transform;
			return null;
		}

		public GameObject GetMeshObject()
		{
			// Returns the mesh root if it holds a MeshFilter, otherwise the first descendant that
			// does, otherwise null.
			if (null == m_MeshRoot)
				return null;

			MeshFilter mf = m_MeshRoot.GetComponent<MeshFilter>();
			if (mf != null)
				return m_MeshRoot;

			mf = m_MeshRoot.GetComponentInChildren<MeshFilter>();
			if (mf != null)
				return mf.gameObject;
			return null;
		}

		public GameObject GetRoot()
		{
			return m_GameObject;
		}

		public bool IsExportable(bool bIgnoreVisible = false)
		{
			// The item needs a loaded mesh and must not be deleted. It must also be either not
			// culled, exported with bIgnoreVisible, or close to the roam camera.
			return m_MeshRoot != null && !IsDeleted()
				&& (!IsCulling() || bIgnoreVisible || IsNearRoamCamera());
		}

		bool IsNearRoamCamera()
		{
			// The distance is measured from the camera to the pivot position, against a 2.5-unit
			// radius, and only in Roam camera state.
			if (TSingleton<CameraManager>.Instance().GetCurrentCameraState() == CameraState.Roam
				&& Vector3.Distance(
				TSingleton<CameraManager>.Instance().GetCamera().transform.position,
				GetPosition()) < 2.5f)
				return true;
			return false;
		}

		protected virtual void OnScaleChanged()
		{
		}

		protected virtual void OnPositionChanged()
		{
		}

		protected virtual void OnRotationChanged()
		{
		}

		protected virtual void UpdateShadow()
		{
			if (m_MeshRoot != null && m_bEnableShadow != m_bWillEnableShadow)
			{
				m_bEnableShadow = m_bWillEnableShadow;
				// Inactive renderers are included, so hidden parts also switch when they are shown
				// later.
				MeshRenderer[] renderers = m_MeshRoot.GetComponentsInChildren<MeshRenderer>(true);
				UnityEngine.Rendering.ShadowCastingMode value = m_bEnableShadow? UnityEngine.Rendering.ShadowCastingMode.On: UnityEngine.Rendering.ShadowCastingMode.Off;
				for (int i = 0; i < renderers.Length; ++i)
				{
					renderers[i].shadowCastingMode = value;
				}
			}
		}

		public void StartLoading(Vector3 vSize, PlaceType eType)
		{
			// The check relies on the numeric order of PlaceType: any value up to Floor,
			// DoorAndWindow, and the range EmLightPointLamp through EmLightAmbientLight pass.
			// Every other type logs a warning and returns.
			if (eType <= PlaceType.Floor ||
				eType == PlaceType.DoorAndWindow ||
				(eType >= PlaceType.EmLightPointLamp &&
					eType <= PlaceType.EmLightAmbientLight))
			{
			}
			else
			{
				Debug.LogWarning("[Object3D.StartLoading] failed to start loading state: place type is wrong.");
				return;
			}

			// Removes any previous model so that the placeholder is the only thing shown.
			if (m_MeshRoot != null)
			{
				GameObject.DestroyImmediate(m_MeshRoot);
				m_MeshRoot = null;
			}

			if (m_LoadingObject == null)
			{
				m_LoadingObject = TSingleton<ResourceManager>.Instance().GetLoadingObject(eType);
			}

			if (m_LoadingObject != null)
			{
				// Needs OnInstantiated to have run, because the root's transform is dereferenced
				// here. The placeholder takes vSize as its local scale.
				m_LoadingObject.transform.SetParent(m_GameObject.transform, false);
				m_LoadingObject.transform.localScale = vSize;
			}
			// The placeholder is then the root's single child, so its colliders become the
			// pickable ones.
			UpdateColliders();
		}

		public virtual void OnMeshInited(GameObject obj)
		{
			if (null == m_GameObject)
				throw new System.InvalidOperationException("Attempt to init mesh of an invalid object3d.");
			
			// A previous model is destroyed along with its collider list. Only when there is no
			// model is the placeholder destroyed instead.
			if (m_MeshRoot != null)
			{
				GameObject.DestroyImmediate(m_MeshRoot);
				m_lstCollider.Clear();
				m_MeshRoot = null;
			}
			else if (m_LoadingObject != null)
			{
				GameObject.DestroyImmediate(m_LoadingObject);
				m_LoadingObject = null;
			}
			m_MeshRoot = obj;
			// resources loaded asyncly, so we cannot setparent in Load().
			m_MeshRoot.transform.SetParent(m_GameObject.transform, false);
			m_bMeshInited = true;

			// Below the middle performance level, every material's shader is switched to
			// Custom/TextureColor and shadow casting is turned off for every renderer, including
			// inactive ones.
			if(TSingletonComponent<SystemManager>.Instance().pfLevel < PerformanceLevel.PL_MIDDLE)
			{
				for (int i = 0; i < m_MeshRoot.GetComponentsInChildren<MeshRenderer>(true).Length; ++i)
				{
					Material[] mats = m_MeshRoot.GetComponentsInChildren<MeshRenderer>(true)[i].materials;
					foreach (Material mat in mats)
					{
						mat.shader = Shader.Find("Custom/TextureColor");
					}
				    // The edited array is written back to the renderer.
				    m_MeshRoot.GetComponentsInChildren<MeshRenderer>(true)[i].materials = mats;
                    m_MeshRoot.GetComponentsInChildren<MeshRenderer>(true)[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                }
			}

			if (IsNotifyMeshInited)
				Notify(new Spawn3DMeshInited());
			// The material table is rebuilt from the new renderers before the saved overrides are
			// reapplied, because override keys are indices into that table.
			InitMaterialArray();
			ApplyChangeMaterial();

			// Colliders are gathered from the new model, then enabled or disabled to match the
			// current pickable state.
			UpdateColliders();
			UpdateCollidersEnable();

			// start check occ
			TSingletonComponent<SystemManager>.Instance().StartCoroutine(TSingleton<OccCullingMgr>.Instance().AddObject3D(this));
		}

		public virtual void OnInstantiated()
		{
			// The root takes m_strName and a MonoActor that points back at this object; its
			// transform is copied from SpawnInfo. With no parent, localRotation is the same as the
			// world rotation.
			m_GameObject = new GameObject(m_strName);
            m_GameObject.AddComponent<MonoActor>().SetObject3D(this);
			m_GameObject.transform.position = m_SpawnInfo.GetPosition();
			m_GameObject.transform.localRotation = m_SpawnInfo.GetRotation();
			m_GameObject.transform.localScale = m_SpawnInfo.GetScale();
			m_GameObject.tag = "NoExport";
			Notify(new Spawn3DInstantiate());
		}

		public virtual void OnLoadFailure()
		{
			// Marks the object invalid and tells observers the asset did not load.
			m_bValid = false;
			Notify(new Spawn3DLoadFailed());
		}

		/// <summary>
		/// 尝试获取碰撞体。
		/// </summary>
		/// <returns></returns>
		public virtual Collider TryGetCollider()
		{
			if (m_GameObject != null)
				return m_GameObject.GetComponentInChildren<MeshCollider>();

			return null;
		}

		/// <summary>
		/// 强制销毁
		/// </summary>
		public override void ForceDestroy()
		{
			base.ForceDestroy();

			// Only runs while a root exists, so a second call neither destroys again nor releases
			// the asset reference twice. The model goes down with the root as its child.
			if (m_GameObject)
			{
				GameObject.DestroyImmediate(m_LoadingObject);
				GameObject.DestroyImmediate(m_GameObject);
				if (m_SpawnInfo != null)
				{
					TSingleton<ResourceManager>.Instance().ReleaseRefrence(m_SpawnInfo.GetAssetPath());
				}

				m_LoadingObject = null;
				m_GameObject = null;
			}
		}

        public void SetSpawnCoroutine(Coroutine coroutine)
        {
            m_SpawnCoroutine = coroutine;
        }

        public void StopSpawnCoroutine()
        {
            // The handle is kept after stopping.
            if (null != m_SpawnCoroutine)
                TSingletonComponent<SystemManager>.Instance().StopCoroutine(m_SpawnCoroutine);
        }

        public bool IsCulling()
        {
            // Reports false whenever the root is gone, whatever the flag says.
            if (!m_GameObject)
                return false;
            return m_bIsCulling;
        }

        public virtual void Tick(float deltaTime)
		{
			// Applies any pending shadow request on each tick.
			UpdateShadow();
		}

		public virtual void OnRender()
		{

		}

		#region static
		/// <summary>
		/// 创建三维对象。<br/>
		/// T必须带有Spawn3D类型。
		/// </summary>
		/// <typeparam name="T">三维对象类型</typeparam>
		/// <param name="owner">所属逻辑</param>
		/// <param name="path">Asset相对路径</param>
		/// <param name="vSize">模型大小（三轴向）</param>
		/// <param name="vPos">位置</param>
		/// <param name="vRot">朝向</param>
		/// <param name="vScale">缩放</param>
		/// <param name="userdata">附加信息</param>
		/// <returns>生成的三维对象</returns>
		public static T Spawn<T>(LogicObject owner, string path, Vector3 vSize, Vector3 vPos, Quaternion vRot, Vector3 vScale, object userdata = null, PlaceType eType = PlaceType.Floor) where T : Spawn3D
		{
			// Forwards to SpawnManager. The place type defaults to Floor.
			return TSingleton<SpawnManager>.Instance().Spawn<T>(owner, path, vSize, vPos, vRot, vScale, userdata, eType);
		}

		public static T Spawn<T>(LogicObject owner, string path, string loadName, Vector3 vSize, Vector3 vPos, Quaternion vRot, Vector3 vScale, object userdata = null, PlaceType eType = PlaceType.Floor) where T : Spawn3D
		{
			// Same as the overload above, with an explicit load name passed through.
			return TSingleton<SpawnManager>.Instance().Spawn<T>(owner, path, loadName, vSize, vPos, vRot, vScale, userdata, eType);
		}
		#endregion
		public string GetGameObjectName()
		{
			// Requires a root; with none, m_GameObject.name dereferences null.
			return m_GameObject.name;
		}
		public virtual void ShowMe(bool bShow)
		{
			// Without a root nothing changes, not even IsShow. Hiding also deselects the object.
			if (m_GameObject != null)
			{
				m_GameObject.SetActive(bShow);
				m_IsShow = bShow;
				if (!bShow)
				{
					SelectMe(false);
				}
			}
		}

		public virtual void SelectMe(bool bSelect)
		{
			if (m_GameObject == null)
				return;
			// Repeating the current state does nothing. Otherwise the notification goes out before
			// the materials change, and it is sent even when no model has loaded yet.
			if (IsSelected == bSelect)
				return;

			IsSelected = bSelect;

			if (IsNotifySelected)
			{
				if (IsSelected)
					Notify(new Spawn3DSelected());
				else
					Notify(new Spawn3DUnselected());
			}
			if (m_MeshRoot == null)
				return;

			if (bSelect)
				SetSelectedMats();
			else
				SetUnselectedMats();
		}

		protected void SetSelectedMats()
		{
			// Each slot gets a new outline material that copies the main texture, tiling, offset
			// and _Color. The original arrays stay in m_tmpRendererMaterials for SetUnselectedMats
			// to restore.
			Shader OutlineShader = Shader.Find("Custom/OutlineCus");
			foreach (KeyValuePair<Renderer, Material[]> kvpRM in m_tmpRendererMaterials)
			{
				Renderer r = kvpRM.Key;
				if (r != null)
				{
					Material[] mats = kvpRM.Value;
					Material[] tmpMats = new Material[mats.Length];

					for (int i = 0; i < tmpMats.Length; i++)
					{
						// A null slot is logged and shown to the user, and that slot stays null in
						// the outline array.
						if (mats[i] == null)
						{
							Debug.LogError("材质出错 GameObject : " + r.gameObject.name);
							TSingleton<UIHelper>.Instance().LogMessage("材质出错", MessageColor.Black);
						}
						else
						{
							Texture mainTextrue = mats[i].mainTexture;
							Vector2 mainTextureScale = mats[i].mainTextureScale;
							Vector2 mainTextureOffset = mats[i].mainTextureOffset;
							tmpMats[i] = new Material(OutlineShader);
							tmpMats[i].mainTexture = mainTextrue;
							tmpMats[i].mainTextureScale = mainTextureScale;
							tmpMats[i].mainTextureOffset = mainTextureOffset;
							//从原材质中对此材质对象的引用
							tmpMats[i].SetColor("_Color", mats[i].GetColor("_Color"));
						}
					}
					r.materials = tmpMats;
				}
			}
		}

		private void SetUnselectedMats()
		{
			if (m_tmpRendererMaterials.Count > 0)
			{
				// Puts back the stored arrays on renderers that still exist.
				foreach (KeyValuePair<Renderer, Material[]> kvpRM in m_tmpRendererMaterials)
				{
					Renderer r = kvpRM.Key;
					if(r != null)
					{
						Material[] mats = kvpRM.Value;
						r.materials = mats;
					}
				}
			}
		}

		public void UpdateColliders()
		{
			// Runs only when the root has exactly one child. With no child or several children,
			// the previous list is kept. The root's own colliders are never included.
			if (m_GameObject != null && m_GameObject.transform.childCount == 1)//临时解决 桌子会报错
			{
				Transform tf = m_GameObject.transform.GetChild(0);
				m_lstCollider = tf.GetComponentsInChildren<Collider>().ToList();
			}
		}

		protected void UpdateCollidersEnable()
		{
			for (int i = 0; i < m_lstCollider.Count; ++i)
			{
				m_lstCollider[i].enabled = m_bIsPickable;
			}
		}

		public virtual void SetPickable(bool bEnable)
		{
			m_bIsPickable = bEnable;
			// Colliders are collected lazily if the list is empty, then enabled or disabled. The
			// same flag is applied recursively to every child spawn.
			if (m_lstCollider.Count <= 0)
			{
				UpdateColliders();
			}
			UpdateCollidersEnable();
			List<Spawn3D> children = Children;
			for (int i = 0; i < children.Count; ++i)
			{
				children[i].SetPickable(m_bIsPickable);
			}
		}

		public void EnableShadow(bool bEnable)
		{
			// Only records the request; UpdateShadow applies it during Tick.
			m_bWillEnableShadow = bEnable;
		}

		public bool IsOpenMatChange
		{
			get { return m_bOpenMaterialChange; }
			set { m_bOpenMaterialChange = value; }
		}

		public bool IsNotifyAction
		{
			get { return m_bNotifyAction; }
			set
			{
				// Also sets the flag on every descendant, through each child's own setter.
				m_bNotifyAction = value;
				List<Spawn3D> children = Children;
				for (int i = 0; i < children.Count; ++i)
				{
					children[i].IsNotifyAction = value;
				}
			}
		}

		protected void InitMaterialArray()
		{
			// The table is cleared first, so a missing root leaves it empty. Only active
			// MeshRenderers are scanned.
			m_lstMaterialInfo.Clear();
			if (null == m_GameObject)
				return;

			MeshRenderer[] childMrs = m_GameObject.GetComponentsInChildren<MeshRenderer>();
			Dictionary<string, Spawn3DMaterialInfo> dictSubId = new Dictionary<string, Spawn3DMaterialInfo>();
			for (int i = 0; i < childMrs.Length; ++i)
			{

				string resName = StaticFuncs.ResourceNameOfInstance(childMrs[i].gameObject.name);

				bool bCreated = false;
				// A grouped name must carry both markers and use exactly one material. For
				// example, "chair_submesh_2_part_0" parses to submesh "2" and part "0", and its
				// key becomes "chair_submesh_2".
				if (resName.Contains(MESHPARTTAG) && resName.Contains(SUBMESHTAG) && childMrs[i].sharedMaterials.Length == 1)
				{
					int iSubmeshInd = resName.IndexOf(SUBMESHTAG);
					int iPartInd = resName.IndexOf(MESHPARTTAG);
					// A length of zero or less means "_part_" does not come after "_submesh_", and
					// the name falls through to the per-slot path.
					int iSubmeshLen = iPartInd - iSubmeshInd - SUBMESHTAG.Length;
					if (iSubmeshLen > 0)
					{
						// get submesh ind
						string sSubmeshInd = resName.Substring(iSubmeshInd + SUBMESHTAG.Length, iSubmeshLen);
						int iSubmeshId = -1;
						if (int.TryParse(sSubmeshInd, out iSubmeshId) && iSubmeshId >= 0)
						{
							int iPartIndLen = resName.Length - iPartInd - MESHPARTTAG.Length;
							if (iPartIndLen > 0)
							{
								string sPartInd = resName.Substring(iPartInd + MESHPARTTAG.Length, iPartIndLen);
								int iPartInd_ = -1;
								if (int.TryParse(sPartInd, out iPartInd_) && iPartInd_ >= 0)
								{
									bCreated = true;
									string nameWithoutSubmeshInd = resName.Substring(0, iPartInd);
									// Renderers that share the same key go into one entry. The
									// first renderer's material becomes the part's material, with
									// index 0.
									if (dictSubId.ContainsKey(nameWithoutSubmeshInd))
									{
										dictSubId[nameWithoutSubmeshInd].AddSubObject(childMrs[i].gameObject);
									}
									else
									{
										dictSubId[nameWithoutSubmeshInd] = new Spawn3DMaterialInfo(childMrs[i].gameObject, new EmMaterial(childMrs[i].sharedMaterials[0]), nameWithoutSubmeshInd, 0, this);
										m_lstMaterialInfo.Add(dictSubId[nameWithoutSubmeshInd]);
									}
								}
							}
						}
					}
				}

				if (!bCreated)
				{
					int iSubCount = childMrs[i].sharedMaterials.Length;
					if (iSubCount > 0)
					{
						// Otherwise each material slot becomes its own entry with slot index j, so
						// a renderer's slots always take up consecutive part indices.
						for (int j = 0; j < iSubCount; ++j)
						{
							m_lstMaterialInfo.Add(new Spawn3DMaterialInfo(childMrs[i].gameObject, new EmMaterial(childMrs[i].sharedMaterials[j]), resName, j, this));
						}
					}
					else
					{
						EmMaterial mat = null;
						// A renderer with no materials still gets an entry, with a null material
						// and index -1, so that part indices stay aligned with the renderers.
						m_lstMaterialInfo.Add(new Spawn3DMaterialInfo(childMrs[i].gameObject, mat, resName, -1, this));
					}
				}
			}
		}

		public EmMaterial GetPartMaterial(int index)
		{
			// An override wins over the default. Out-of-range indices return null.
			if (m_dictChangeMaterialInfo.ContainsKey(index))
				return m_dictChangeMaterialInfo[index].Material;
			else if (index >= 0 && index < m_lstMaterialInfo.Count)
				return m_lstMaterialInfo[index].Material;

			return null;
		}

		public int GetHitMaterialIndex(RaycastHit hit)
		{
			if (null == hit.collider.gameObject)
				return -1;
			// Hits on objects outside this root's hierarchy return -1. This requires a root.
			if (!hit.collider.gameObject.transform.IsChildOf(m_GameObject.transform))
				return -1;

			Renderer r = hit.collider.gameObject.GetComponent<Renderer>();
			if (null == r || r.sharedMaterials.Length < 1)
				return -1;

			if (r.sharedMaterials.Length == 1)
			{
				// With one material, the result is the index of the entry that lists the hit
				// object.
				for (int i = 0; i < m_lstMaterialInfo.Count; ++i)
				{
					if (m_lstMaterialInfo[i].PartObjs.Contains(hit.collider.gameObject))
						return i;
				}
			}
			else
			{
				// With several materials, the first entry that lists the hit object marks where
				// its consecutive slot entries begin.
				int subInd = 0;
				for (int j = 0; j < m_lstMaterialInfo.Count; ++j)
				{
					if (m_lstMaterialInfo[j].PartObjs.Contains(hit.collider.gameObject))
					{
						subInd = j; break;
					}
				}

				int iHitTriangleInd = hit.triangleIndex;
				Mesh mh = hit.collider.gameObject.GetComponent<MeshFilter>().sharedMesh;
				if (null == mh)
					return -1;

				// The hit triangle's three vertex indices are matched against each submesh's
				// triangle list to find its submesh. For example, slot entries starting at 4 with
				// the triangle in submesh 2 return 6.
				int i0 = mh.triangles[iHitTriangleInd * 3], i1 = mh.triangles[iHitTriangleInd * 3 + 1], i2 = mh.triangles[iHitTriangleInd * 3 + 2];
				for (int i = 0; i < mh.subMeshCount; i++)
				{
					int[] ts = mh.GetTriangles(i);
					for (int j = 0; j < ts.Length; j += 3)
					{
						if (ts[j] == i0 && ts[j + 1] == i1 && ts[j + 2] == i2)
							return subInd + i;
					}
				}
			}

			return -1;
		}

	
		/// <summary>
		/// Reads ChangedParts/Part elements into the override dictionary. ApplyChangeMaterial later
		/// applies them in OnMeshInited.
		/// </summary>
		public virtual void MaterialSerializeIn(XmlNode resNode)
		{
			XmlNode nodeChangedMaterials = resNode.SelectSingleNode("ChangedParts");
			if (nodeChangedMaterials != null)
			{
				XmlNodeList nodeList = nodeChangedMaterials.SelectNodes("Part");
				if (nodeList != null)
				{
					foreach (XmlNode node in nodeList)
					{
						EmMaterial newmat = null;
						// Parts whose Material element does not parse are skipped without a log.
						if (XmlWrapper.GetMaterial(node, "Material", out newmat))
						{
							int id = -1;
							XmlWrapper.GetInt(node, "id", out id);
							int subid = -1;
							XmlWrapper.GetInt(node, "subid", out subid);
							string partName = XmlWrapper.GetNodeValue(node, "partName");
							// Only non-negative id and subid are accepted. Dictionary.Add throws
							// if the same id appears twice.
							if (id >= 0 && subid >= 0)
							{
								m_dictChangeMaterialInfo.Add(id, new Spawn3DMaterialInfo(null, newmat, partName, subid, this));
							}
							else
							{
								Debug.LogWarning("[Object3D.MaterialSerializeIn] Invalid change material info: " + m_strName);
							}
						}
					}
				}
			}
		}

		public virtual void MaterialSerializeOut(XmlDocument doc, XmlNode resNode)
		{
			// <ChangedParts>
			XmlNode nodeChangedMaterials = XmlWrapper.CreateSubNode(doc, resNode, "ChangedParts");
			foreach (KeyValuePair<int, Spawn3DMaterialInfo> kvp in m_dictChangeMaterialInfo)
			{
				if (kvp.Value.Material != null)
				{
					//   <Part>
					XmlNode nodeChangedMaterial = XmlWrapper.CreateSubNode(doc, nodeChangedMaterials, "Part");
					//     <id>
					XmlWrapper.CreateNode(doc, nodeChangedMaterial, "id", kvp.Key.ToString());
					//     <subid>
					XmlWrapper.CreateNode(doc, nodeChangedMaterial, "subid", kvp.Value.Index.ToString());
					//     <partName>
					XmlWrapper.CreateNode(doc, nodeChangedMaterial, "partName", kvp.Value.PartName);
					//     <Material>
					XmlWrapper.CreateMaterialNode(doc, nodeChangedMaterial, "Material", kvp.Value.Material);
					//   </Part>
				}
			}
			// </ChangedParts>
		}

		public override string ToString()
		{
			if (m_GameObject == null)
				return "Null";
			return m_GameObject.name;
		}

		protected void ApplyChangeMaterial()
		{
			// The keys are copied first, so the loop is unaffected if applying a change writes
			// back into the dictionary.
			List<int> dictKeyList = new List<int>(m_dictChangeMaterialInfo.Keys);
			for (int i = 0; i < dictKeyList.Count; ++i)
			{
				Spawn3DMaterialInfo matInfo = m_dictChangeMaterialInfo[dictKeyList[i]];
				if (matInfo.Material != null)
				{
					Spawn3DMaterialChange mc = new Spawn3DMaterialChange(this, dictKeyList[i]);
					mc.ChangeMaterial(matInfo.Material);
				}
			}
		}

		public List<Spawn3DMaterialInfo> GetChangeMaterialInfos()
		{
			// Returns a new list that shares the stored info objects.
			if (m_dictChangeMaterialInfo == null || m_dictChangeMaterialInfo.Count == 0)
			{
				return new List<Spawn3DMaterialInfo>();
			}

			return new List<Spawn3DMaterialInfo>(m_dictChangeMaterialInfo.Values);
		}

		public Dictionary<int, Spawn3DMaterialInfo> GetDictChangeMaterialInfosCopy()
		{ 
			Dictionary<int, Spawn3DMaterialInfo> dictChangeMaterialInfo = new Dictionary<int, Spawn3DMaterialInfo>();
			foreach (KeyValuePair<int, Spawn3DMaterialInfo> kvp in m_dictChangeMaterialInfo)
			{
				// Each entry goes through Copy(), so the result can be edited without touching the
				// live overrides.
				dictChangeMaterialInfo.Add(kvp.Key, kvp.Value.Copy());
			}

			return dictChangeMaterialInfo;
		}

		public void SetDictChangeMaterialInfos(Dictionary<int, Spawn3DMaterialInfo> dictChangeMaterialInfo)
		{
			// Stores the given instance itself, so later edits by the caller show up here.
			m_dictChangeMaterialInfo = dictChangeMaterialInfo;
		}

		public void ClearDictChangeMaterialInfos()
		{
			m_dictChangeMaterialInfo.Clear();
		}

		public Dictionary<int, EmMaterial> GetHSMaterialDictClone()
		{
			List<int> dictKeyList = new List<int>(m_dictChangeMaterialInfo.Keys);
			Dictionary<int, EmMaterial> dictChangeMats = new Dictionary<int, EmMaterial>();
			for (int i = 0; i < dictKeyList.Count; ++i)
			{
				// The materials are deep-copied. Every stored override needs a non-null Material
				// here.
				dictChangeMats[dictKeyList[i]] = m_dictChangeMaterialInfo[dictKeyList[i]].Material.DeepCopy();
			}

			return dictChangeMats;
		}


        public bool ResetMaterial()
		{
			// Returns false when no material table has been built yet.
			if (m_lstMaterialInfo.Count <= 0)
				return false;

			bool wasSelected = false;
			// The outline materials are removed before the defaults go back, and the object is
			// reselected afterwards.
			if (IsSelected)
			{
				SelectMe(false);
				wasSelected = true;
			}

			bool dw = false;
			List<int> dictKeyList = new List<int>(m_dictChangeMaterialInfo.Keys);
			for (int i = 0; i < dictKeyList.Count; ++i)
			{
				// Each override key is used as an index into the default table, and that part's
				// default material is reapplied.
				Spawn3DMaterialInfo matInfo = m_lstMaterialInfo[dictKeyList[i]];
				if (matInfo.Material != null && matInfo.ChangeMaterial(matInfo.Material))
				{
					dw = true;
				}
			}
			// All overrides are dropped afterwards, whatever the individual ChangeMaterial calls
			// returned.
			ClearDictChangeMaterialInfos();

			if (wasSelected)
				SelectMe(true);

			return dw;
        }

		public List<Spawn3DMaterialChange> GetObject3DMaterialChange()
		{
			List<Spawn3DMaterialChange> spawn3DMaterialChanges = new List<Spawn3DMaterialChange>();
			List<int> dictKeyList = new List<int>(m_dictChangeMaterialInfo.Keys);
			for (int i = 0; i < dictKeyList.Count; ++i)
			{
				// Creates one change object for each override that carries a material.
				if (m_dictChangeMaterialInfo[dictKeyList[i]].Material != null)
				{
					Spawn3DMaterialChange spawn3dMc = new Spawn3DMaterialChange(this, dictKeyList[i]);
					spawn3DMaterialChanges.Add(spawn3dMc);
				}
			}
			return spawn3DMaterialChanges;
		}

		public List<MatPartInfo> GetMatPartsInfoList()
		{
			List<MatPartInfo> matPartsInfoList = new List<MatPartInfo>();
			foreach (KeyValuePair<int, Spawn3DMaterialInfo> kvp in m_dictChangeMaterialInfo)
			{
				if (kvp.Value.Material != null)
				{
					MatPartInfo matPart = new MatPartInfo();
					matPart.ID = kvp.Key.ToString();
					matPart.SubID = kvp.Value.Index.ToString();
					matPart.PartName = kvp.Value.PartName;
					// Ids become strings, IsMulti is always false, and a null Bussiness becomes an
					// empty string.
					matPart.IsMulti = false;
					matPart.AssetId = kvp.Value.Material.AssetID;
					matPart.Bussiness = kvp.Value.Material.Bussiness == null ? "" : kvp.Value.Material.Bussiness;
					matPartsInfoList.Add(matPart);
				}
			}

			return matPartsInfoList;
		}

		public List<Spawn3DMaterialChange> GetDefaultMaterial()
		{
			List<Spawn3DMaterialChange> spawn3DMaterialChanges = new List<Spawn3DMaterialChange>();
			// Creates one change object for each part index in the default table.
			for (int i = 0; i < m_lstMaterialInfo.Count; ++i)
			{
				Spawn3DMaterialChange spawn3dMc = new Spawn3DMaterialChange(this, i);
				spawn3DMaterialChanges.Add(spawn3dMc);
			}
			return spawn3DMaterialChanges;
		}

		public bool IsGONull()
		{
			return m_GameObject == null;
		}

		public Vector3 GetRealSize()
		{
			if (m_SpawnInfo != null)
			{
				// Size times absolute scale. For example, a size of (1,2,0.5) with a scale of
				// (-2,1,1) gives (2,2,0.5).
				Vector3 vAbsScale = GetAbsScale();
				Vector3 vTmpBoxSize = m_SpawnInfo.GetSize();
				return new Vector3(vAbsScale.x * vTmpBoxSize.x, vAbsScale.y * vTmpBoxSize.y, vAbsScale.z * vTmpBoxSize.z);
			}

			return Vector3.zero;
		}

		public virtual void TryAttach(Spawn3D obj3D)
		{
			// The base version attaches unconditionally; passing null detaches.
			Parent = obj3D;
		}

		public virtual void DetachAll()
		{
			var children = Children;
			for (int i = 0; i < children.Count; i++)
			{
				// Setting Parent to null removes each child from m_Children, which is why the loop
				// walks a snapshot.
				children[i].Parent = null;
			}
		}

		public Spawn3D GetAttached()
		{
			return Parent;
		}

		/// <summary>
		/// 物体可以被射线击中的层级
		/// </summary>
		/// <returns></returns>
		public virtual int CanHitLayers()
		{
			// Whatever the current camera renders can be hit by rays.
			return TSingleton<MinoLix.CameraMgr.CameraManager>.Instance().GetCamera().cullingMask;
		}

		public List<Vector2> GetTopPolygon2()
		{
			List<Vector3> vp3 = GetTopPolygon3();
			// Any result other than four corners yields an empty list.
			if (vp3.Count != 4)
				return new List<Vector2>();
			List<Vector2> vps = new List<Vector2>();
			for (int i = 0; i < vp3.Count; ++i)
			{
				vps.Add(CGMath.Vector3ToVector2(vp3[i]));
			}
			return vps;
		}

		public List<Vector3> GetTopPolygon3()
		{
            SpawnInfo spawnInfo = GetSpawnInfo();
			Matrix4x4 m = spawnInfo.GetTransformMatrix();
			Vector3 vSize = spawnInfo.GetSize();
			// Takes the four footprint corners at local y=0, in order, before transforming them.
			// For example, a size of (2,1,4) gives (-1,0,-2), (-1,0,2), (1,0,2) and (1,0,-2).
			Vector3[] ptBox = {
				new Vector3(-vSize.x,0,-vSize.z) * 0.5f,
				new Vector3(-vSize.x,0,vSize.z) * 0.5f,
				new Vector3(vSize.x,0, vSize.z) * 0.5f,
				new Vector3(vSize.x,0, -vSize.z) * 0.5f
			};

			for (int i = 0; i < ptBox.Length; ++i)
			{
				ptBox[i] = m.MultiplyPoint(ptBox[i]);
			}
			return ptBox.ToList();
		}

		public void UpdateGameObjectName()
		{
			// Requires a root.
			m_GameObject.name = GetName();
		}

		public virtual float GetAxisAngle()
		{
			if (null == m_GameObject)
				return 0;

			// Walls report the local Z Euler angle and Floor, Ceiling and DropCeiling report Y.
			// Every other type, such as DoorAndWindow or Pillar, reports 0.
			switch (GetSpawnInfo().GetPlaceType())
			{
				case PlaceType.Wall:
					return m_GameObject.transform.localRotation.eulerAngles.z;
				case PlaceType.Floor:
				case PlaceType.Ceiling:
				case PlaceType.DropCeiling:
					return m_GameObject.transform.localRotation.eulerAngles.y;
				default:
					return 0;
			}
		}

		public virtual Vector3 GetRotateAxis()
		{
			PlaceType pType = GetSpawnInfo().GetPlaceType();
			// The root is dereferenced before the switch, so this needs OnInstantiated to have
			// run.
			Transform t = m_GameObject.transform;
			switch (pType)
			{
				case PlaceType.Wall:
					return t.forward;
				case PlaceType.Floor:
				case PlaceType.Ceiling:
				case PlaceType.DropCeiling:
					return t.up;
				default:
					return Vector3.zero;
			}
		}

		public List<Material> GetAllMaterials()
		{
			List<Material> mats = new List<Material>();
			if (m_MeshRoot != null)
			{
				MeshRenderer[] comps = m_MeshRoot.GetComponentsInChildren<MeshRenderer>();
				for (int i = 0; i < comps.Length; i++)
				{
					// Uses shared materials, null slots included, from active renderers only.
					// While the object is selected, these are the outline materials.
					mats.AddRange(comps[i].sharedMaterials);
				}
			}
			return mats;
		}

		public Bounds GetBounds()
		{
			// Bounds come from the SpawnInfo size and matrix, not from the renderers.
			Vector3 vSize = m_SpawnInfo.GetSize();
			Matrix4x4 transform = m_SpawnInfo.GetTransformMatrix();
			return CaculateBounds(vSize, transform);
		}

		public Bounds CaculateBounds(Vector3 vSize, Matrix4x4 matrix)
		{
			PlaceType eType = m_SpawnInfo.GetPlaceType();
			// The pivot predicates pick which corner layout to transform.
			if (IsFloorPivot(eType))
				return CaculateFloorBounds(vSize, matrix);
			if (IsWallPivot(eType))
				return CaculateWallBounds(vSize, matrix);
			if (IsCeilingPivot(eType))
				return CaculateCeilingBounds(vSize, matrix);
			return CaculateCenterBounds(vSize, matrix);
		}

		private Bounds CaculateFloorBounds(Vector3 vSize, Matrix4x4 matrix)
		{
			// The box spans y from 0 to size.y and is centred in x and z. Its eight corners are
			// transformed and then enclosed in an axis-aligned box. For example, an identity
			// matrix with a size of (2,3,4) gives a centre of (0,1.5,0) and a size of (2,3,4).
			Vector3 vHalfSize = vSize * 0.5f;
			List<Vector3> lstPt = new List<Vector3>();
			lstPt.Add(matrix.MultiplyPoint(new Vector3(-vHalfSize.x, 0, -vHalfSize.z)));
			lstPt.Add(matrix.MultiplyPoint(new Vector3(-vHalfSize.x, 0, vHalfSize.z)));
			lstPt.Add(matrix.MultiplyPoint(new Vector3(vHalfSize.x, 0, vHalfSize.z)));
			lstPt.Add(matrix.MultiplyPoint(new Vector3(vHalfSize.x, 0, -vHalfSize.z)));

			lstPt.Add(matrix.MultiplyPoint(new Vector3(-vHalfSize.x, vSize.y, -vHalfSize.z)));
			lstPt.Add(matrix.MultiplyPoint(new Vector3(-vHalfSize.x, vSize.y, vHalfSize.z)));
			lstPt.Add(matrix.MultiplyPoint(new Vector3(vHalfSize.x, vSize.y, vHalfSize.z)));
			lstPt.Add(matrix.MultiplyPoint(new Vector3(vHalfSize.x, vSize.y, -vHalfSize.z)));

			Vector3 vMax = Vector3.zero, vMin = Vector3.zero;
			CGMath.MinMaxPoints(lstPt, ref vMin, ref vMax);
			return new Bounds((vMax + vMin) * 0.5f, vMax - vMin);
		}

		private Bounds CaculateWallBounds(Vector3 vSize, Matrix4x4 matrix)
		{
			// The wall box is centred in x, spans y from -size.y to 0, and extends from z=0 to
			// size.z.
			Vector3 vHalfSize = vSize * 0.5f;
			List<Vector3> lstPt = new List<Vector3>();
			lstPt.Add(matrix.MultiplyPoint(new Vector3(-vHalfSize.x, 0, 0)));
			lstPt.Add(matrix.MultiplyPoint(new Vector3(vHalfSize.x, 0, 0)));
			lstPt.Add(matrix.MultiplyPoint(new Vector3(vHalfSize.x, -vSize.y, 0)));
			lstPt.Add(matrix.MultiplyPoint(new Vector3(-vHalfSize.x, -vSize.y, 0)));

			lstPt.Add(matrix.MultiplyPoint(new Vector3(-vHalfSize.x, 0, vSize.z)));
			lstPt.Add(matrix.MultiplyPoint(new Vector3(vHalfSize.x, 0, vSize.z)));
			lstPt.Add(matrix.MultiplyPoint(new Vector3(vHalfSize.x, -vSize.y, vSize.z)));
			lstPt.Add(matrix.MultiplyPoint(new Vector3(-vHalfSize.x, -vSize.y, vSize.z)));

			Vector3 vMax = Vector3.zero, vMin = Vector3.zero;
			CGMath.MinMaxPoints(lstPt, ref vMin, ref vMax);
			return new Bounds((vMax + vMin) * 0.5f, vMax - vMin);
		}

		private Bounds CaculateCeilingBounds(Vector3 vSize, Matrix4x4 matrix)
		{
			// The ceiling box is centred in x and z and hangs from y=0 down to -size.y.
			Vector3 vHalfSize = vSize * 0.5f;
			List<Vector3> lstPt = new List<Vector3>();
			lstPt.Add(matrix.MultiplyPoint(new Vector3(-vHalfSize.x, -vSize.y, -vHalfSize.z)));
			lstPt.Add(matrix.MultiplyPoint(new Vector3(-vHalfSize.x, -vSize.y, vHalfSize.z)));
			lstPt.Add(matrix.MultiplyPoint(new Vector3(vHalfSize.x, -vSize.y, vHalfSize.z)));
			lstPt.Add(matrix.MultiplyPoint(new Vector3(vHalfSize.x, -vSize.y, -vHalfSize.z)));

			lstPt.Add(matrix.MultiplyPoint(new Vector3(-vHalfSize.x, 0, -vHalfSize.z)));
			lstPt.Add(matrix.MultiplyPoint(new Vector3(-vHalfSize.x, 0, vHalfSize.z)));
			lstPt.Add(matrix.MultiplyPoint(new Vector3(vHalfSize.x, 0, vHalfSize.z)));
			lstPt.Add(matrix.MultiplyPoint(new Vector3(vHalfSize.x, 0, -vHalfSize.z)));

			Vector3 vMax = Vector3.zero, vMin = Vector3.zero;
			CGMath.MinMaxPoints(lstPt, ref vMin, ref vMax);
			return new Bounds((vMax + vMin) * 0.5f, vMax - vMin);
		}

		private Bounds CaculateCenterBounds(Vector3 vSize, Matrix4x4 matrix)
		{
			// The box is centred on the pivot along all three axes.
			Vector3 vHalfSize = vSize * 0.5f;
			List<Vector3> lstPt = new List<Vector3>();
			lstPt.Add(matrix.MultiplyPoint(new Vector3(-vHalfSize.x, -vHalfSize.y, -vHalfSize.z)));
			lstPt.Add(matrix.MultiplyPoint(new Vector3(-vHalfSize.x, -vHalfSize.y, vHalfSize.z)));
			lstPt.Add(matrix.MultiplyPoint(new Vector3(vHalfSize.x, -vHalfSize.y, vHalfSize.z)));
			lstPt.Add(matrix.MultiplyPoint(new Vector3(vHalfSize.x, -vHalfSize.y, -vHalfSize.z)));

			lstPt.Add(matrix.MultiplyPoint(new Vector3(-vHalfSize.x, vHalfSize.y, -vHalfSize.z)));
			lstPt.Add(matrix.MultiplyPoint(new Vector3(-vHalfSize.x, vHalfSize.y, vHalfSize.z)));
			lstPt.Add(matrix.MultiplyPoint(new Vector3(vHalfSize.x, vHalfSize.y, vHalfSize.z)));
			lstPt.Add(matrix.MultiplyPoint(new Vector3(vHalfSize.x, vHalfSize.y, -vHalfSize.z)));

			Vector3 vMax = Vector3.zero, vMin = Vector3.zero;
			CGMath.MinMaxPoints(lstPt, ref vMin, ref vMax);
			return new Bounds((vMax + vMin) * 0.5f, vMax - vMin);
		}

		public List<Vector3> GetLocalBoundPoints()
		{
			// Returns eight local-space corners, with no matrix applied. Light types other than
			// point, spot and area give an empty list.
			List<Vector3> lstPt = new List<Vector3>();

			if (this is EmLight)
			{
				EmLight emLight = this as EmLight;
				Light light = emLight.GetLight();

				if (light.type == LightType.Point)
				{
					// A point light gets a cube whose half-extent is the light's range.
					float siseHalf = light.range;

					lstPt.Add(new Vector3(-siseHalf, -siseHalf, -siseHalf));
					lstPt.Add(new Vector3(-siseHalf, -siseHalf, siseHalf));
					lstPt.Add(new Vector3(siseHalf, -siseHalf, siseHalf));
					lstPt.Add(new Vector3(siseHalf, -siseHalf, -siseHalf));

					lstPt.Add(new Vector3(-siseHalf, siseHalf, -siseHalf));
					lstPt.Add(new Vector3(-siseHalf, siseHalf, siseHalf));
					lstPt.Add(new Vector3(siseHalf, siseHalf, siseHalf));
					lstPt.Add(new Vector3(siseHalf, siseHalf, -siseHalf));
				}
				else if (light.type == LightType.Spot)
				{
					float siseHalf = light.range;
					// The spot half-width is tan(spotAngle/2) times the range, and the box reaches
					// from z=0 to the range. For example, a spotAngle of 90 and a range of 3 give
					// a half-width of 3.
					float operation = Mathf.Tan((light.spotAngle * 0.5f) * Mathf.Deg2Rad) * siseHalf;
	
					lstPt.Add(new Vector3(-operation, -operation, 0));
					lstPt.Add(new Vector3(-operation, -operation, siseHalf));
					lstPt.Add(new Vector3(operation, -operation, siseHalf));
					lstPt.Add(new Vector3(operation, -operation, 0));

					lstPt.Add(new Vector3(-operation, operation, 0));
					lstPt.Add(new Vector3(-operation, operation, siseHalf));
					lstPt.Add(new Vector3(operation, operation, siseHalf));
					lstPt.Add(new Vector3(operation, operation, 0));
				}
				else if (light.type == LightType.Area)
				{
					// An area light uses half its width and height, with z running from -1 to 2.8.
					float xHalf = emLight.GetWidth() * 0.5f;
					float yHalf = emLight.GetHeight() * 0.5f;
					emLight.GetTopOwner();
                    float lightLen = 2.8f;

					lstPt.Add(new Vector3(-xHalf, -yHalf, -1f));
					lstPt.Add(new Vector3(-xHalf, -yHalf, lightLen));
					lstPt.Add(new Vector3(xHalf, -yHalf, lightLen));
					lstPt.Add(new Vector3(xHalf, -yHalf, -1f));

					lstPt.Add(new Vector3(-xHalf, yHalf, -1f));
					lstPt.Add(new Vector3(-xHalf, yHalf, lightLen));
					lstPt.Add(new Vector3(xHalf, yHalf, lightLen));
					lstPt.Add(new Vector3(xHalf, yHalf, -1f));
				}
			}
			else
			{

				Vector3 vSize = m_SpawnInfo.GetSize();
				PlaceType eType = m_SpawnInfo.GetPlaceType();
				Vector3 vHalfSize = vSize * 0.5f;
				// Pillar always uses the floor layout, sized by GetRealSize so that its scale is
				// included.
				if (IsFloorPivot(eType) || this is Pillar)
				{
					if (this is Pillar)
					{
						vSize = m_SpawnInfo.GetRealSize();
						vHalfSize = vSize * 0.5f;
					}
					lstPt.Add(new Vector3(-vHalfSize.x, 0, -vHalfSize.z));
					lstPt.Add(new Vector3(-vHalfSize.x, 0, vHalfSize.z));
					lstPt.Add(new Vector3(vHalfSize.x, 0, vHalfSize.z));
					lstPt.Add(new Vector3(vHalfSize.x, 0, -vHalfSize.z));

					lstPt.Add(new Vector3(-vHalfSize.x, vSize.y, -vHalfSize.z));
					lstPt.Add(new Vector3(-vHalfSize.x, vSize.y, vHalfSize.z));
					lstPt.Add(new Vector3(vHalfSize.x, vSize.y, vHalfSize.z));
					lstPt.Add(new Vector3(vHalfSize.x, vSize.y, -vHalfSize.z));
				}
				else if (IsWallPivot(eType))
				{
					// Same ranges as CaculateWallBounds, listed in a different corner order.
					lstPt.Add(new Vector3(-vHalfSize.x, -vSize.y, vSize.z));
					lstPt.Add(new Vector3(-vHalfSize.x, -vSize.y, 0));
					lstPt.Add(new Vector3(vHalfSize.x, -vSize.y, 0));
					lstPt.Add(new Vector3(vHalfSize.x, -vSize.y, vSize.z));

					lstPt.Add(new Vector3(-vHalfSize.x, 0, vSize.z));
					lstPt.Add(new Vector3(-vHalfSize.x, 0, 0));
					lstPt.Add(new Vector3(vHalfSize.x, 0, 0));
					lstPt.Add(new Vector3(vHalfSize.x, 0, vSize.z));
				}
				else if (IsCeilingPivot(eType))
				{
					lstPt.Add(new Vector3(-vHalfSize.x, -vSize.y, -vHalfSize.z));
					lstPt.Add(new Vector3(-vHalfSize.x, -vSize.y, vHalfSize.z));
					lstPt.Add(new Vector3(vHalfSize.x, -vSize.y, vHalfSize.z));
					lstPt.Add(new Vector3(vHalfSize.x, -vSize.y, -vHalfSize.z));

					lstPt.Add(new Vector3(-vHalfSize.x, 0, -vHalfSize.z));
					lstPt.Add(new Vector3(-vHalfSize.x, 0, vHalfSize.z));
					lstPt.Add(new Vector3(vHalfSize.x, 0, vHalfSize.z));
					lstPt.Add(new Vector3(vHalfSize.x, 0, -vHalfSize.z));
				}
				else
				{
					lstPt.Add(new Vector3(-vHalfSize.x, -vHalfSize.y, -vHalfSize.z));
					lstPt.Add(new Vector3(-vHalfSize.x, -vHalfSize.y, vHalfSize.z));
					lstPt.Add(new Vector3(vHalfSize.x, -vHalfSize.y, vHalfSize.z));
					lstPt.Add(new Vector3(vHalfSize.x, -vHalfSize.y, -vHalfSize.z));

					lstPt.Add(new Vector3(-vHalfSize.x, vHalfSize.y, -vHalfSize.z));
					lstPt.Add(new Vector3(-vHalfSize.x, vHalfSize.y, vHalfSize.z));
					lstPt.Add(new Vector3(vHalfSize.x, vHalfSize.y, vHalfSize.z));
					lstPt.Add(new Vector3(vHalfSize.x, vHalfSize.y, -vHalfSize.z));
				}
			}
			return lstPt;
		}

		public override bool ChangeMaterial(EmMaterial mat, object data = null)
		{
			// Changes are refused with a warning while IsOpenMatChange is false.
			if (!IsOpenMatChange)
			{
				Debug.LogWarning("try change material, but IsOpenMatChange = false! name : " + GetName());
				return false;
			}
			return base.ChangeMaterial(mat, data);
		}

		/// <summary>
		/// 更换材质
		/// </summary>
		/// <param name="mat"></param>
		public override void ChangeMaterialPure(EmMaterial mat, object data = null)
		{
			// Empty materials are ignored.
			if (mat.IsEmpty())
				return;

			// data must be a boxed int part index; anything else throws on the cast. Indices
			// outside the table are ignored.
			int mi = (int)data;
			if (mi >= 0 && mi < m_lstMaterialInfo.Count)
			{
				// Select notifications are muted while the outline is taken off and put back, so
				// the swap lands on the real materials without listeners hearing about it.
				IsNotifySelected = false;
				bool wasSelected = false;
				if (IsSelected)
				{
					SelectMe(false);
					wasSelected = true;
				}

				// A material that differs from the default is stored as an override, copied from
				// the default entry. Choosing the default again reapplies it and removes the
				// override.
				if (m_lstMaterialInfo[mi].Material != mat)
				{
					m_dictChangeMaterialInfo[mi] = m_lstMaterialInfo[mi].Copy();
					m_dictChangeMaterialInfo[mi].ChangeMaterial(mat);
				}
				else
				{
					m_lstMaterialInfo[mi].ChangeMaterial(mat);
					m_dictChangeMaterialInfo.Remove(mi);
				}

				if (wasSelected)
				{
					SelectMe(true);
				}
				IsNotifySelected = true;
			}
		}

		public void SetLayer(GameObject parent, int layer)
		{
			// The root is set directly, and again through the loop, because
			// GetComponentsInChildren includes the root's own Transform. Inactive descendants are
			// included.
			parent.layer = layer;
			Transform[] children = parent.transform.GetComponentsInChildren<Transform>(true);

			foreach (Transform child in children)
			{
				child.gameObject.layer = layer;
			}
		}
	}
}
