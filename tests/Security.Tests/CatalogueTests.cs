using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MinoLix.Core;
using MinoLix.DatabaseTableObj;
using MinoLix.Game;
using MinoLix.ResManager;
using UnityEngine;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The download path of the catalogue that the web views share: a resource of the server
    /// stand-in's catalogue, its details, its file and its SQLite row, loaded into memory by the
    /// program's ResourceManager (MainSceneTests' scene, logged in at the desktop).
    /// </summary>
    public sealed class CatalogueTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own scene, and Dispose
        /// tears it down.
        /// </summary>
        readonly MainSceneTests m_Scene = new MainSceneTests();

        public void Dispose()
        {
            m_Scene.Dispose();
        }

        void ToDesktop()
        {
            m_Scene.ToLogin();
            MainSceneTests.LogIn("demo", "secret");
            MainSceneTests.RunUntil(() => MainSceneTests.State() == "DeskTopState");
        }

        static void Run(IEnumerator routine)
        {
            TSingletonComponent<SystemManager>.Instance().StartCoroutine(routine);
        }

        // A member of the program's internal ResourceManager.
        static object Manager(string method, params object[] args)
        {
            // The type is found by name in the assembly of the public OnAssetLoaded delegate, and
            // its singleton comes from TSingleton<T>.Instance. The method is picked by name and
            // argument count, so two overloads with the same count would make Single throw.
            Type t = typeof(OnAssetLoaded).Assembly.GetType("MinoLix.ResManager.ResourceManager");
            object single = typeof(TSingleton<>).MakeGenericType(t).GetMethod("Instance").Invoke(null, null);
            return t.GetMethods().Single(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(single, args);
        }

        [Fact]
        public void ACataloguePieceIsDownloadedKeptInSqliteAndLoadedWithItsMesh()
        {
            ToDesktop();
            bool? downloaded = null;
            // The bool? stays null until the callback runs, so it marks both that the download
            // ended and whether it succeeded.
            Run(new MultiDownloads("", new List<string> { "sofa01" }, (guid, ok) => downloaded = ok).BeginMultiDownloads());
            MainSceneTests.RunUntil(() => downloaded != null);
            Assert.True(downloaded);
            Assert.Contains(m_Scene.m_Server.Received, r => r.Route == "Resources/ResourceDetails" && r.Get("guid") == "sofa01");
            Assert.Contains(m_Scene.m_Server.Received, r => r.UrlPath == "/resource/sofa01.assetbundle");

            Resource row = (Resource)Manager("GetResourcesByGuid", "sofa01");
            string path = row.GetAssetPathByLevel();
            // Separators are made forward slashes so the suffix check also holds on Windows paths.
            Assert.EndsWith("CompaData/Resource/1/resource/sofa01.assetbundle", path.Replace('\\', '/'));
            Assert.True(File.Exists(path));
            Assert.Equal(new Vector3(2f, 0.85f, 0.9f), row.GetSize());
            Assert.Equal((int)PlaceType.Floor, row.Position);

            bool? loaded = null;
            Run((IEnumerator)Manager("LoadAsset", row, (OnAssetLoaded)((res, data, ok) => loaded = ok), null));
            MainSceneTests.RunUntil(() => loaded != null);
            Assert.True(loaded);
            GameObject model = (GameObject)Manager("GetModelObject", path, null);
            // The loaded mesh's bounds must equal the size kept in the row, 2 by 0.85 by 0.9.
            Assert.Equal(new Vector3(2f, 0.85f, 0.9f), model.GetComponent<MeshRenderer>().bounds.size);
        }

        // A material bundle loads as the material its renderer holds; an id that the catalogue
        // doesn't hold fails at its details, and nothing is downloaded or kept.
        [Fact]
        public void AMaterialLoadsAndAnIdTheCatalogueLacksFails()
        {
            ToDesktop();
            EmMaterial oak = new EmMaterial("floor_oak"), none = new EmMaterial("nosuch01");
            Run(oak.AsyncLoad());
            Run(none.AsyncLoad());
            // Both loads are awaited together. The wait ends on a failure only if Failed is
            // ordered at or after Loaded in the enum.
            MainSceneTests.RunUntil(() => oak.CurrentState >= EmMaterial.LoadState.Loaded && none.CurrentState >= EmMaterial.LoadState.Loaded);
            Assert.Equal(EmMaterial.LoadState.Loaded, oak.CurrentState);
            Assert.Equal("floor_oak", oak.Name);
            Assert.Equal("floor_oak", oak.material.mainTexture.name);

            Assert.Equal(EmMaterial.LoadState.Failed, none.CurrentState);
            Assert.Contains(m_Scene.m_Server.Received, r => r.Route == "Resources/ResourceDetails" && r.Get("guid") == "nosuch01");
            // No request under /resource/nosuch01 shows that the failed details stopped the
            // download, and the null row shows that nothing was kept.
            Assert.DoesNotContain(m_Scene.m_Server.Received, r => r.UrlPath.StartsWith("/resource/nosuch01"));
            Assert.Null(Manager("GetResourcesByGuid", "nosuch01"));
        }
    }
}
