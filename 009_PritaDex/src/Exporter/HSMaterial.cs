using System.Collections.Generic;
using UnityEngine;
using PritaDex.Utility;

namespace PritaDex.Exporter
{
    /// <summary>
    /// An engine material with its native export copy: colours now, texture names when
    /// GatherTextures runs.
    /// </summary>
    public class HSMaterial
    {
        public Material m_Material;
        public string m_strName;
        public CppMaterial m_MatInfo;

        public HSMaterial(Material material)
        {
            m_Material = material;
            m_strName = (material != null) ? StaticFuncs.ResourceNameOfInstance(material.name) : "";
            m_MatInfo = new CppMaterial();

            Color color = Color.white;
            if (StaticFuncs.GetMaterialColor(material, "_Color", ref color))
            {
                m_MatInfo.SetDiffuseColor(new FVector(color));
            }
            color = Color.black;
            if (StaticFuncs.GetMaterialColor(material, "_EmissionColor", ref color))
            {
                m_MatInfo.SetEmissiveColor(new FVector(color));
            }
        }

        /// <summary>
        /// Adds each texture of the material under its name, once: a texture already in textures
        /// keeps its first image.
        /// </summary>
        public void GatherTextures(ref Dictionary<string, TGADATA> textures)
        {
            GatherTexture("_MainTex", ref textures, m_MatInfo.SetDiffuseTexture);
            GatherTexture("_BumpMap", ref textures, m_MatInfo.SetNormalTexture);
            GatherTexture("_EmissionMap", ref textures, m_MatInfo.SetEmissiveTexture);
        }

        private void GatherTexture(string property, ref Dictionary<string, TGADATA> textures, System.Action<string> setName)
        {
            Texture texture = null;
            if (!StaticFuncs.GetMaterialTexture(m_Material, property, ref texture) || !(texture is Texture2D))
            {
                return;
            }
            string name = StaticFuncs.ResourceNameOfInstance(texture.name);
            setName(name);
            if (!textures.ContainsKey(name))
            {
                textures.Add(name, TGADATA.FromTexture((Texture2D)texture));
            }
        }
    }
}
