using System;

namespace PritaDex.OM
{
    /// <summary>
    /// A handle to native raw mesh data that the brush builders fill.
    /// </summary>
    public class CppRawMeshData
    {
        private IntPtr m_inst;

        public CppRawMeshData(IntPtr inst)
        {
            m_inst = inst;
        }

        public IntPtr GetInst()
        {
            return m_inst;
        }
    }
}
