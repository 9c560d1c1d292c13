/*
 * Builds a small scene (a camera with a position, a screen size and a field of view, plus one mesh
 * named by its file), writes it with DataUtilsWrapper.ExportSceneNew, and checks that the text
 * file holds each value as set. A second test sets normals with tangents and checks that the sign
 * in each tangent's w survives the round trip through CppMeshData.
 */
using System.Collections.Generic;
using System.IO;
using PritaDex.Exporter;
using UnityEngine;
using Xunit;

namespace Security.Tests
{
    public class ExportTests
    {
        [Fact]
        public void ExportedSceneKeepsItsValues()
        {
            var scene = new CppScene();
            var camera = new CppCameraInfo();
            camera.SetCameraPos(new FVector(1.5f, 2, -3));
            camera.SetScreenSize(new FVector2D(800, 600));
            camera.SetFOV(60);
            scene.SetCameraInfo(camera);
            var mesh = new CppSceneMeshInfo();
            mesh.SetMeshFile("Room.Floor");
            // The mesh is added by the pointer from GetInPtr, not by the managed wrapper object.
            scene.AddSceneMeshInfo(mesh.GetInPtr());

            Assert.Equal(-3f, camera.GetCameraPos().z);
            Assert.Equal("Room.Floor", mesh.GetMeshFile());

            // A GUID in the name keeps test runs from sharing the file, and the file is deleted
            // before the assertions, so a failed check leaves nothing behind.
            string path = Path.Combine(Path.GetTempPath(), "export-" + System.Guid.NewGuid().ToString("N") + ".txt");
            DataUtilsWrapper.ExportSceneNew(path, ref scene, null, null, null);
            string text = File.ReadAllText(path);
            File.Delete(path);
            Assert.Contains("Pos: 1.5 2 -3", text);
            Assert.Contains("ScreenSize: 800 600", text);
            Assert.Contains("FOV: 60", text);
            Assert.Contains("MeshFile: \"Room.Floor\"", text);
            Assert.Contains("textures: 0", text);
        }

        [Fact]
        public void MeshDataKeepsTheTangentHandedness()
        {
            var data = new CppMeshData();
            // The two tangents differ only in w, +1 and -1, so any change to the sign while stored
            // would show up in the read-back list.
            data.SetNormalsBuffer(new[] { Vector3.forward, Vector3.forward }, new[] { new Vector4(1, 0, 0, 1), new Vector4(1, 0, 0, -1) });
            List<Vector4> tangents = data.GetTangentList();
            Assert.Equal(1f, tangents[0].w);
            Assert.Equal(-1f, tangents[1].w);
        }
    }
}
