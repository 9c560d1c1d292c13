/*
 * Captures a camera's rendered image as JPG data and writes it to a file, either at the camera's
 * current pixel size or at a requested size. TakeWithSize points the camera at a temporary render
 * texture of that size, calls the file-writing TakeOriginal, then restores the camera's target and
 * releases the texture. The file-writing overload catches any exception from capture or write,
 * logs a warning and returns false. That is why the restore step in TakeWithSize is always
 * reached.
 */
using System;
using System.IO;
using UnityEngine;

namespace MinoLix
{
    public static class ScreenShot
    {
        /// <summary>
        /// 原始尺寸截图, 生成 JPG 图片二进制数据
        /// </summary>
        private static bool TakeOriginal(Camera camera, out byte[] colorDatas)
        {
            // The camera renders first so its target holds the current frame. ReadPixels reads
            // from RenderTexture.active, so the active texture is switched to the camera's target;
            // when the target is null this reads the screen.
            camera.Render();
            var backRenderer = RenderTexture.active;
            RenderTexture.active = camera.targetTexture;
            // RGB24 drops alpha. The size follows the camera's pixel size, which matches its
            // target texture.
            var tempTexture = new Texture2D(camera.pixelWidth, camera.pixelHeight,
                TextureFormat.RGB24, false, false);
            tempTexture.ReadPixels(
                new Rect(0, 0, camera.pixelWidth, camera.pixelHeight), 0, 0);
            tempTexture.Apply();
            // Restores the previous active texture so other rendering is not affected.
            RenderTexture.active = backRenderer;
            colorDatas = tempTexture.EncodeToJPG();
            UnityEngine.Object.Destroy(tempTexture);
            return colorDatas != null;
        }

        /// <summary>
        /// 原始尺寸截图, 写入文件系统
        /// </summary>
        public static bool TakeOriginal(Camera camera, string filePath)
        {
            try
            {
                byte[] datas;
                if (TakeOriginal(camera, out datas))
                {
                    File.WriteAllBytes(filePath, datas);
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarning("[ScreenShot.TakeOriginal] fails : " + ex.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 指定尺寸截图, 写入文件系统
        /// </summary>
        /// <param name="nWidth">截取画布宽度</param>
        /// <param name="nHeight">截取画布高度</param>
        public static bool TakeWithSize(Camera camera, int nWidth, int nHeight, string filePath)
        {
            // Bad sizes throw instead of returning false, unlike capture and write failures.
            if (nWidth < 1 || nHeight < 1)
            {
                throw new ArgumentException("视口大小不合法");
            }

            var oldTexture = camera.targetTexture;
            var tempRenderTexture = RenderTexture.GetTemporary(nWidth, nHeight);
            camera.targetTexture = tempRenderTexture;
            var result = TakeOriginal(camera, filePath);
            camera.targetTexture = oldTexture;
            RenderTexture.ReleaseTemporary(tempRenderTexture);
            return result;
        }
    }
}
