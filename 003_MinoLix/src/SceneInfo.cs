/*
 * Statistics for the scene file handed to a render task: its path, its triangle, vertex and
 * material counts, and how many area, directional, spot and point lights it holds.
 */
namespace MinoLix
{
    public class SceneInfo
    {
        public string File
        {
            get;
            set;
        }

        public int TriCount
        {
            get;
            set;
        }

        public int VertexCount
        {
            get;
            set;
        }

        public int MaterialsCount
        {
            get;
            set;
        }

        public int AreaLightCount
        {
            get;
            set;
        }

        public int DirectionalLightCount
        {
            get;
            set;
        }

        public int SpotLightCount
        {
            get;
            set;
        }

        public int PointLightCount
        {
            get;
            set;
        }
    }
}
