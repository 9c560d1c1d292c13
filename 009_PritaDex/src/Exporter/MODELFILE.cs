using System.Runtime.InteropServices;

namespace PritaDex.Exporter
{
    /// <summary>
    /// A model file name with its meshes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct MODELFILE
    {
        public FILEINFO file;
        public MODELINFO meshes;

        public void Clear()
        {
            meshes.Clear();
        }
    }
}
