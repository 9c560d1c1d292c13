/*
 * Submits a render task as a multipart request. It carries the scene file, render level, engine,
 * optional title and camera-dependent fields, plus a JSON "ext" field holding output size and
 * scene statistics, and a preview image. A top-view camera adds a house preview image and a pixel
 * position, while any other camera sends its type instead. AnalyseResult keeps the reply's
 * errorcode as a string and, on failure, exposes the server message through ErrorWebMsg.
 */
namespace MinoLix.Impl
{
    using MinoLix;
    using MinoLix.Network;
    using MinoLix.Tool;
    using LitJson;
    using System;
    using UnityEngine;

    internal class RenderSubmitReq : BaseEmUploader
    {
        private RenderTask m_task;
        private string m_homeGuid = string.Empty;
        /// <summary>
        /// Holds the errorcode text from the last reply, not a number.
        /// </summary>
        protected string m_nErrorcode = "";

        public RenderSubmitReq(string url, string homeGuid, RenderTask task) : base(url, 0x1388)
        {
            this.m_task = task;
            this.m_homeGuid = homeGuid;
        }

        public override void InitValues()
        {
            base.InitValues();
            base.AddValue("home_guid", new DataVariant(this.m_homeGuid), true);
            base.AddFile(this.m_task.Scene.File, "file", false, "application/octet-stream");
            base.AddValue("level", new DataVariant(this.m_task.Level), true);
            // The engine enum is sent as its integer value, as is the camera type below.
            base.AddValue("engine", new DataVariant((int) this.m_task.Engine), true);
            // The title field is omitted entirely when the room name is null or empty.
            if (!string.IsNullOrEmpty(this.m_task.RoomName))
            {
                base.AddValue("title", new DataVariant(this.m_task.RoomName), true);
            }
            if (this.m_task.Camera.Type == ECameraType.TopView)
            {
                base.AddFile(this.m_task.HousePreviewImg, "hx_file", false, "image/jpeg");
                // Example: Vect2Pixels (120, 45) gives the position string "120|45".
                base.AddValue("position", new DataVariant(((this.m_task.Vect2Pixels.x + "|") + this.m_task.Vect2Pixels.y)), true);
            }
            else
            {
                base.AddValue("type", new DataVariant((int) this.m_task.Camera.Type), true);
            }
            JsonData data = new JsonData();
            // Only HRAY and VRAY set width, height and render_level; any other engine sends ext
            // with the scene counts alone.
            switch (this.m_task.Engine)
            {
                case ERenderEngine.HRAY:
                    data["width"] = this.m_task.Hray.Width;
                    data["height"] = this.m_task.Hray.Height;
                    data["render_level"] = this.m_task.Level;
                    break;

                case ERenderEngine.VRAY:
                    data["width"] = this.m_task.Vray.Width;
                    data["height"] = this.m_task.Vray.Height;
                    data["render_level"] = this.m_task.Level;
                    break;
            }
            // Scene statistics are added for every engine, after the engine-specific size fields.
            data["vertex"] = this.m_task.Scene.VertexCount;
            data["triangle"] = this.m_task.Scene.TriCount;
            data["material"] = this.m_task.Scene.MaterialsCount;
            data["directionalLight"] = this.m_task.Scene.DirectionalLightCount;
            data["areaLight"] = this.m_task.Scene.AreaLightCount;
            data["spotLight"] = this.m_task.Scene.SpotLightCount;
            data["pointLight"] = this.m_task.Scene.PointLightCount;
            base.AddValue("ext", new DataVariant(data.ToJson()), true);
            // The thumbnail is the only file here added with true as the third argument.
            base.AddFile(this.m_task.ThumbnailImg, "preview", true, "image/jpeg");
        }

        protected override UploadState AnalyseResult(string strRecieve)
        {
            JsonData data = JsonMapper.ToObject(strRecieve);
            // Only the exact string "0" counts as success; any other text, including an empty one,
            // is a failure.
            this.m_nErrorcode = data["errorcode"].ToString();
            if (this.m_nErrorcode == "0")
            {
                Debug.Log("[RenderSubmitReq]   " + data["msg"].ToString());
                return UploadState.US_Done;
            }
            this.ErrorWebMsg = data["msg"].ToString();
            Debug.LogWarning(("[RenderSubmitReq] 渲染任务提交失败！ errorcode:" + data["errorcode"].ToString()) + "msg:" + this.ErrorWebMsg);
            return UploadState.US_Exception;
        }

        /// <summary>
        /// Set only on a failed reply, so it stays null after a success.
        /// </summary>
        public string ErrorWebMsg { get; private set; }
    }
}
