using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using PritaDex.Exporter;
using MinoLix.Core;
using MinoLix.Tool;

namespace MinoLix.Exporter
{
    /// <summary>
    /// Gathers the scene through SceneCollectorData and writes it as the file a render job or a
    /// 3ds Max export uploads.
    /// </summary>
    public class SceneCollector : TSingleton<SceneCollector>
    {
        /// <summary>
        /// One exported object and how many meshes it gave, in export order; light exclusions are
        /// turned into mesh indices from these.
        /// </summary>
        public class Object3DInfo
        {
            public string Object3DName { get; set; }
            public int Object3DMeshCount { get; set; }
        }

        /// <summary>
        /// Collects the scene for the task's camera and engine, writes it, and fills task.Scene
        /// with the file and its counts.
        /// </summary>
        public IEnumerator Collector(RenderTask task)
        {
            ESceneType eType = task.Engine == ERenderEngine.VRAY ? ESceneType.VRAY : ESceneType.HRAY;
            SceneCollectorData data = new SceneCollectorData(new List<Object3DInfo>(), eType, task);
            yield return data;

            string strFile = NewSceneFile();
            CppScene scene;
            if (eType == ESceneType.VRAY)
            {
                scene = data.m_VraySceneInfo;
                DataUtilsWrapper.ExportSceneVrayNew(strFile, ref data.m_VraySceneInfo, data.m_meshInfoList.ToArray(),
                    ToArray(data.m_tempMats), ToArray(data.m_tempTextures));
            }
            else
            {
                scene = data.m_SceneInfo;
                DataUtilsWrapper.ExportSceneNew(strFile, ref data.m_SceneInfo, data.m_meshInfoList.ToArray(),
                    ToArray(data.m_tempMats), ToArray(data.m_tempTextures));
            }

            SceneInfo info = task.Scene;
            info.File = strFile;
            info.MaterialsCount = data.m_tempMats != null ? data.m_tempMats.Count : 0;
            info.PointLightCount = scene.GetPointLightCount();
            info.SpotLightCount = scene.GetSpotLightCount();
            info.AreaLightCount = scene.GetAreaLightCount();
            info.DirectionalLightCount = scene.GetDirectionalLightCount();
            int nVertex = 0;
            int nTriangle = 0;
            for (int i = 0; i < data.m_meshInfoList.Count; ++i)
            {
                CppMesh mesh = data.m_meshInfoList[i];
                for (int j = 0; j < mesh.GetMeshDataCount(); ++j)
                {
                    CppMeshData meshData = new CppMeshData(mesh.GetMeshData(j));
                    nVertex += meshData.GetVertexCount();
                    nTriangle += meshData.GetVertexIndexCount() / 3;
                }
            }
            info.VertexCount = nVertex;
            info.TriCount = nTriangle;

            Release(data, scene);
        }

        /// <summary>
        /// Collects the chosen rooms (all when the list is empty) with the chosen furniture for 3ds
        /// Max and hands the written file to onFile.
        /// </summary>
        public IEnumerator CollectorMaxScene(List<Game.HouseManager.Room> rooms, List<string> includeGuids, bool bExportLights, Action<string> onFile)
        {
            SceneCollectorData data = new SceneCollectorData(new List<Object3DInfo>(), rooms, includeGuids, bExportLights);
            yield return data;

            string strFile = NewSceneFile();
            DataUtilsWrapper.ExportSceneVrayNew(strFile, ref data.m_VraySceneInfo, data.m_meshInfoList.ToArray(),
                ToArray(data.m_tempMats), ToArray(data.m_tempTextures));
            Release(data, data.m_VraySceneInfo);

            if (onFile != null)
            {
                onFile(strFile);
            }
        }

        private static string NewSceneFile()
        {
            string strDir = TSingleton<UserHelper>.Instance().GetRenderingTaskCache();
            Directory.CreateDirectory(strDir);
            return Path.Combine(strDir, Guid.NewGuid().ToString() + ".scene");
        }

        private static T[] ToArray<T>(List<T> list)
        {
            return list != null ? list.ToArray() : null;
        }

        /// <summary>
        /// The native meshes and scene and the combined objects are only needed until the file is
        /// written.
        /// </summary>
        private static void Release(SceneCollectorData data, CppScene scene)
        {
            for (int i = 0; i < data.m_clearMeshInfos.Count; ++i)
            {
                data.m_clearMeshInfos[i].Destory();
            }
            data.m_clearMeshInfos.Clear();
            data.m_meshInfoList.Clear();
            data.CombinGameObjMgr.DestroyCombineObjs();
            scene.Destory();
        }
    }
}
