/*
 * Copies one Furniture or EmLight, optionally mirrored, as an undoable step. Lights are copied at
 * once inside Execute by spawning a new EmLight and copying its settings. Furniture is copied by a
 * coroutine run on the SystemManager component, which spawns the copy, waits for its mesh, copies
 * the materials and then tells the current editor state through OnCopySuccess. For furniture
 * Execute returns before the copy exists, so Copied stays null until the coroutine ends;
 * InstanceCorutine lets a caller wait for it.
 */
using System.Collections;
using UnityEngine;
using MinoLix.Core;
using MinoLix.Game;
using MinoLix.Game.State;
using MinoLix.Game.States;
using MinoLix.Tool;

namespace MinoLix.HSAction
{
    class Spawn3DCopyAction : ActionBase
    {
        /// <summary>
        /// 镜像方式枚举
        /// </summary>
        public enum MirrorType
        {
            Mirror_None = 0, //无镜像
            Mirror_X = 1,    //沿X轴反转
            Mirror_Z = 2     //沿Z轴反转
        }

        /// <summary>
        /// Object being copied, set in OnInstantiate.
        /// </summary>
        private Spawn3D m_CopySrc  = null;
        /// <summary>
        /// The copy; set at the end of CopyLight, or at the end of the furniture coroutine.
        /// </summary>
        private Spawn3D m_CopiedInst = null;
        /// <summary>
        /// Only applied to furniture copies.
        /// </summary>
        private MirrorType m_MirrorType = MirrorType.Mirror_None;

        /// <summary>
        /// Handle of the running furniture copy, yielded by InstanceCorutine.
        /// </summary>
        private Coroutine m_InstanceCoroutine = null;

        public Spawn3D Copied { get { return m_CopiedInst; } }

        public override void OnInstantiate(object obj,params object[] args)
        {
            m_CopySrc = obj as Spawn3D;
            // args[0] must be a MirrorType; without it no mirroring is done.
            if(args.Length>0)  // 是否传入第一个参数决定是否进行镜像处理
            {
                m_MirrorType = (MirrorType)args[0];
            }
        }

        public override bool Execute()
        {
            if(m_CopySrc == null)
            {
                return false;
            }

            // Any other Spawn3D type is not copied and Execute returns false.
            if(m_CopySrc is Furniture)
            {
                return CopyFurniture();
            }
            else if(m_CopySrc is EmLight)
            {
                return CopyLight();
            }
            return false;
        }

        private bool CopyLight()
        {
            if(m_CopySrc == null)
            {
                return false;
            }
            EmLight srcLight = m_CopySrc as EmLight;

            Vector3 position = srcLight.GetPosition();
            LogicObject owner = srcLight.GetOwner<LogicObject>();
            // The copy keeps the source's owner, asset, size, transform, user data and place type;
            // mirroring is not applied to lights.
            PlaceType placeType = srcLight.GetSpawnInfo().GetPlaceType();
            string assetPath = srcLight.GetSpawnInfo().GetAssetPath();
            Vector3 size = srcLight.GetSpawnInfo().GetSize();
            Quaternion rot = srcLight.GetRotation();
            Vector3 scale = srcLight.GetScale();
            System.Object userData = srcLight.GetSpawnInfo().GetUserData();
            EmLight light1 = Spawn3D.Spawn<EmLight>(owner, assetPath, size, position, rot, scale, userData, placeType);
            // Type-specific settings are copied before the common ones: width and height for area
            // lights, range for point lights, and range, spot angle and IES plus the VrayShadows
            // values for spot lights whose ShadowGenerator is 5.
            LightType lightType = srcLight.GetLightType();
            if (lightType == LightType.Area)
            {
                light1.SetWidth(srcLight.GetWidth());
                light1.SetHeight(srcLight.GetHeight());
            }
            else if (lightType == LightType.Point)
            {
                light1.SetRange(srcLight.GetRange());
            }
            else if (lightType == LightType.Spot)
            {
                light1.SetRange(srcLight.GetRange());
                light1.SetSpotAngle(srcLight.GetSpotAngle());
                light1.SetIES(srcLight.GetIES());
                if(srcLight.ShadowGenerator == 5)
                {
                    light1.VrayShadows_TransparentShadows = srcLight.VrayShadows_TransparentShadows;
                    light1.VrayShadows_Bias = srcLight.VrayShadows_Bias;
                    light1.VrayShadows_AreaShadow = srcLight.VrayShadows_AreaShadow;
                    light1.VrayShadows_AreaShadowType = srcLight.VrayShadows_AreaShadowType;
                    light1.VrayShadows_USize = srcLight.VrayShadows_USize;
                    light1.VrayShadows_VSize = srcLight.VrayShadows_VSize;
                    light1.VrayShadows_WSize = srcLight.VrayShadows_WSize;
                    light1.VrayShadows_Subdivs = srcLight.VrayShadows_Subdivs;
                }
            }
            
            light1.SetIntensity(srcLight.GetIntensity());
            light1.SetColor(srcLight.GetColor());
            light1.Temperature = srcLight.Temperature;
            light1.ShadowBias = srcLight.ShadowBias;
            light1.Cutoff = srcLight.Cutoff;
            light1.Subdivs = srcLight.Subdivs;
            light1.Units = srcLight.Units;
            light1.ColorMode = srcLight.ColorMode;
            light1.IsCastShadows = srcLight.IsCastShadows;
            light1.IsDoubleSided = srcLight.IsDoubleSided;
            light1.IsInvisible = srcLight.IsInvisible;
            light1.IsNoDecay = srcLight.IsNoDecay;
            light1.IsSkylightPortal = srcLight.IsSkylightPortal;
            light1.IsStoreWithIrradianceMap = srcLight.IsStoreWithIrradianceMap;
            light1.IsAffectDiffuse = srcLight.IsAffectDiffuse;
            light1.IsAffectSpecular = srcLight.IsAffectSpecular;
            light1.IsAffectReflections = srcLight.IsAffectReflections;
            light1.IntensityAt = srcLight.IntensityAt;
            light1.EmitLength = srcLight.EmitLength;
            light1.EmitWidth = srcLight.EmitWidth;
            light1.EmitRadius = srcLight.EmitRadius;
            light1.Contrast = srcLight.Contrast;
            light1.SoftenDiffuseEdge = srcLight.SoftenDiffuseEdge;
            light1.ShadowGenerator = srcLight.ShadowGenerator;
            light1.IntensityType = srcLight.IntensityType;
            light1.EmitLightType = srcLight.EmitLightType;
            light1.IsAmbientOnly = srcLight.IsAmbientOnly;
            light1.ExecludeNameList = srcLight.ExecludeNameList;
            // The exclude list is passed as a new List<int> so the copy does not share the
            // source's list object.
            light1.SetExcludeList(new System.Collections.Generic.List<int>(srcLight.GetExcludeList()));
            m_CopiedInst = light1;
            return m_CopiedInst != null;
        }

        private bool CopyFurniture()
        {
            if(m_CopySrc == null)
            {
                return false;
            }
            //注册家具实例化回调函数，再该函数中对复制对象进行操作
            m_InstanceCoroutine = TSingletonComponent<SystemManager>.Instance().StartCoroutine(OnObejcte3DCopied(m_CopySrc, m_MirrorType));
            // Returns before the copy exists; true only means the coroutine was started on the
            // SystemManager component, which keeps running it over later frames.
            return true;
        }

        /// <summary>
        /// 实例化具体实现
        /// </summary>
        /// <param name="srcObj">源对象</param>
        /// <param name="mirrorType">镜像方式</param>
        private IEnumerator OnObejcte3DCopied(Spawn3D srcObj,MirrorType mirrorType)
        {
            if (srcObj == null)
                yield break;

            // A selected source is deselected and one frame passes before its transform is read.
            if(srcObj.IsSelected)
            {
                srcObj.SelectMe(false);
                yield return 0;
            }

            Vector3 position = srcObj.GetPosition();
            PlaceType placeType = srcObj.GetSpawnInfo().GetPlaceType();
            LogicObject owner = srcObj.GetOwner<LogicObject>();
            string assetPath = srcObj.GetSpawnInfo().GetAssetPath();
            Vector3 size = srcObj.GetSpawnInfo().GetSize();
            Quaternion rot = srcObj.GetRotation();
            Vector3 scale = srcObj.GetScale();
            System.Object userData =  srcObj.GetSpawnInfo().GetUserData();
            // Mirroring negates one scale axis, e.g. scale (1,2,1) with Mirror_X becomes (-1,2,1)
            // and with Mirror_Z becomes (1,2,-1); position and rotation are kept, so the copy sits
            // on the source.
            switch(mirrorType)
            {
                case MirrorType.Mirror_X:
                    scale.x *= -1;break;
                case MirrorType.Mirror_Z:
                    scale.z *= -1;break;
                default:break;
            }

            Spawn3D newObj = Spawn3D.Spawn<Furniture>(owner, assetPath, size, position, rot, scale, userData, placeType);
            // Waits frame by frame until the mesh is ready, and also stops if the spawn returned
            // null or the copy was deleted meanwhile.
            while (newObj != null && !newObj.IsDeleted() && !newObj.IsMeshInited)
            {
                yield return 0;
            }
            // Materials are copied only when the copy has a root; each entry of the source's
            // cloned material dictionary is applied to the same key on the copy.
            if (newObj != null && newObj.GetRoot() != null)
            {
                System.Collections.Generic.Dictionary<int, EmMaterial> materialDict = srcObj.GetHSMaterialDictClone();
                // Keys are put into a list first and then looked up one by one.
                System.Collections.Generic.List<int> keys = new System.Collections.Generic.List<int>(materialDict.Keys);
                for(int keyIndex = 0;keyIndex < keys.Count; keyIndex++)
                {
                    int key = keys[keyIndex];
                    EmMaterial mat = materialDict[key];
                    newObj.ChangeMaterial(mat, key);
                }
            }
            // Stored even when the spawn failed; OnCopySuccess ignores a null copy.
            m_CopiedInst = newObj;
            OnCopySuccess(m_CopiedInst);
        }

        public override void Undo()
        {
            // Until the furniture coroutine has stored the copy, Undo and Redo do nothing.
            if(m_CopiedInst != null)
            {
                m_CopiedInst.DeleteMe();
            }
        }

        public override void Redo()
        {
            if(m_CopiedInst != null)
            {
                m_CopiedInst.Recover();
            }
        }

        /// <summary>
        /// Yielding the stored Coroutine lets a caller's coroutine wait until the furniture copy is
        /// done; if CopyFurniture has not run, this yields null and resumes the next frame.
        /// </summary>
        public IEnumerator InstanceCorutine()
        {
            yield return m_InstanceCoroutine;
        }
        /// <summary>
        /// 家具复制完毕
        /// </summary>
        protected void OnCopySuccess(Spawn3D obj)
        {
            // A ThreeDState takes precedence; a DropCeilingPreview3DState is told only when the
            // current state is not a ThreeDState.
            var state3D = TSingleton<StateManager>.Instance().GetCurState() as ThreeDState;
            if (state3D != null && obj != null)
            {
                state3D.AfterCopyObj(obj);
                return;
            }
            var stateceilingpreview = TSingleton<StateManager>.Instance().GetCurState() as DropCeilingPreview3DState;
            if (stateceilingpreview != null && obj != null)
            {
                stateceilingpreview.AfterCopyObj(obj);
            }

        }
    }
}
