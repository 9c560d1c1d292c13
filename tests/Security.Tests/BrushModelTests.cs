/*
 * Builds editor models out of cube brushes, lets the engine run frames so the auto build makes
 * their meshes, and judges the result by the built front-facing area. A subtractive door brush
 * must cut that area, turning the door off must restore it, and a lone cube must give a unit mesh.
 */
using alteNex.selroRex;
using UnityEngine;
using Xunit;

namespace Security.Tests
{
    public class BrushModelTests
    {
        static EditorModel NewModel()
        {
            EngineHost.Reset();
            var model = new GameObject("Model").AddComponent<EditorModel>();
            // The tests never build by hand: with auto build on, only running frames gives the
            // mesh, and GetMeshRoot stays null until then.
            model.isAutoBuild = true;
            return model;
        }

        // Area of the built triangles whose normal faces -z: the wall's front face.
        static float FrontArea(EditorModel model)
        {
            float area = 0;
            foreach (var filter in model.GetMeshRoot().GetComponentsInChildren<MeshFilter>())
            {
                Vector3[] v = filter.sharedMesh.vertices;
                Vector3[] n = filter.sharedMesh.normals;
                int[] t = filter.sharedMesh.triangles;
                for (int i = 0; i < t.Length; i += 3)
                {
                    // Each triangle is judged by its first vertex's normal; half the length of the
                    // cross product of two edges is its area.
                    if (n[t[i]].z < -0.99f)
                        area += Vector3.Cross(v[t[i + 1]] - v[t[i]], v[t[i + 2]] - v[t[i]]).magnitude / 2;
                }
            }
            return area;
        }

        static EditorModel WallWithDoor(out Brush door)
        {
            var model = NewModel();
            model.AddBrush<Brush>(BrushType.Additive, BuilderType.Cube, "Wall").transform.localScale = new Vector3(4, 3, 0.2f);
            door = model.AddBrush<Brush>(BrushType.Subtractive, BuilderType.Cube, "Door");
            // The door spans y from -2 to 0.5 against the wall's -1.5 to 1.5, and it is deeper
            // than the wall's 0.2, so it cuts a 1 wide, 2 high opening right through.
            door.transform.localPosition = new Vector3(0, -0.75f, 0);
            door.transform.localScale = new Vector3(1, 2.5f, 0.5f);
            EngineHost.RunFrames(3);
            return model;
        }

        [Fact]
        public void WallWithDoorBrushBuildsMeshWithHole()
        {
            var model = WallWithDoor(out _);
            // 4 x 3 wall less the 1 x 2 door opening that reaches its bottom.
            Assert.Equal(10f, FrontArea(model), 3);
        }

        [Fact]
        public void DisabledDoorBrushClosesTheHole()
        {
            var model = WallWithDoor(out Brush door);
            door.gameObject.SetActive(false);
            EngineHost.RunFrames(2);
            Assert.Equal(12f, FrontArea(model), 3);
        }

        [Fact]
        public void CubeBrushModelGetsMeshRootWithMesh()
        {
            var model = NewModel();
            model.AddBrush<Brush>(BrushType.Additive, BuilderType.Cube, null);
            Assert.Null(model.GetMeshRoot());
            EngineHost.RunFrames(2);
            MeshFilter filter = model.GetMeshRoot().GetComponentInChildren<MeshFilter>();
            // A default cube brush gives a 1 x 1 x 1 mesh of 12 triangles, two per face, so 36
            // indices.
            Assert.Equal(Vector3.one, filter.sharedMesh.bounds.size);
            Assert.Equal(36, filter.sharedMesh.triangles.Length);
        }
    }
}
