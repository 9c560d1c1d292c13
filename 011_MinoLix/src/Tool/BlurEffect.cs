/*
 * Passes a camera's rendered image through a material built from a shader found by name, and
 * copies the image unchanged when no shader is available.
 */
using UnityEngine;

namespace MinoLix.Tool
{
    [ExecuteInEditMode]//编辑状态下可执行
    public class BlurEffect : MonoBehaviour
    {
        public Shader CurShader;//这次要用到的Shader
        private Material CurMaterial;
        private Material material
        {
            get
            {
                // Built on first use; HideAndDontSave keeps it out of the hierarchy and out of
                // saved scenes, so OnDisable has to destroy it.
                if (CurMaterial == null)
                {
                    CurMaterial = new Material(CurShader);
                    CurMaterial.hideFlags = HideFlags.HideAndDontSave;
                }
                return CurMaterial;
            }
        }

        void Start()
        {
            // Replaces any shader set in the Inspector; Shader.Find returns null when the shader
            // is not included, which makes OnRenderImage copy without effects.
            CurShader = Shader.Find("MyShader/EdgeBlur");
            // Without image effect support the component disables itself, so OnRenderImage is no
            // longer called.
            if (!SystemInfo.supportsImageEffects)
            {
                enabled = false;
                return;
            }
        }
        void OnRenderImage(RenderTexture sourceTexture, RenderTexture destTexture)
        {
            if (CurShader != null)
            {
                Graphics.Blit(sourceTexture, destTexture, material);
            }
            else
                Graphics.Blit(sourceTexture, destTexture);
        }
        void OnDisable()//关闭时，销毁Material对象
        {
            if (CurMaterial)
            {
                // After destruction CurMaterial compares equal to null, so the material getter
                // builds a new one if rendering resumes.
                DestroyImmediate(CurMaterial);
            }
        }
    }
}
