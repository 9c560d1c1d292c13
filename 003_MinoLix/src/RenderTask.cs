/*
 * Describes one render job: scene and camera settings, engine-specific settings, output image
 * paths, pixel size and room name. The constructor creates the settings object for the chosen
 * engine, and GenThumbnailImage saves a screenshot from the current camera as the task's
 * thumbnail.
 */
using System;
using PritaDex.Exporter;
using UnityEngine;
using MinoLix.UI;
using MinoLix.Game;
using System.IO;

namespace MinoLix
{
    public class RenderTask
    {
        /// <summary>
        /// Stays (-1, -1) until a pixel size is set.
        /// </summary>
        private Vector2 m_vect2 = new Vector2(-1f, -1f);

        public RenderTask(ERenderEngine engine)
        {
            this.Scene = new SceneInfo();
            this.Camera = new CameraInfo();
            // Only HRAY and VRAY get settings; for any other engine both Hray and Vray stay null.
            switch (engine)
            {
                case ERenderEngine.HRAY:
                    this.Hray = new HrayInfo();
                    break;
                case ERenderEngine.VRAY:
                    this.Vray = new VrayInfo();
                    break;
                default:
                    break;
            }
            this.Engine = engine;
        }

        public HrayInfo Hray
        {
            get;
            private set;
        }

        public VrayInfo Vray
        {
            get;
            private set;
        }

        public CameraInfo Camera
        {
            get;
            private set;
        }

        public SceneInfo Scene
        {
            get;
            private set;
        }

        public ERenderEngine Engine
        {
            get;
            private set;
        }

        public int Level
        {
            get;
            set;
        }

        public string ThumbnailImg
        {
            get;
            set;
        }

        public string HousePreviewImg
        {
            get;
            set;
        }

        public Vector2 Vect2Pixels
        {
            get
            {
                return this.m_vect2;
            }
            set
            {
                this.m_vect2 = value;
            }
        }

        public string RoomName
        {
            get;
            set;
        }

        public bool GenThumbnailImage(int width, int height)
        { 
            // Each call writes a new guid-named .jpg into the rendering task cache, so earlier
            // thumbnails are not overwritten.
            string outputPath = Path.Combine(MinoLix.Core.TSingleton<MinoLix.Tool.UserHelper>.Instance().GetRenderingTaskCache(),
                                System.Guid.NewGuid().ToString() + ".jpg");
            if (false == Game.GameClient.TakeScreenShot(MinoLix.Core.TSingleton<MinoLix.CameraMgr.CameraManager>.Instance().GetCamera(), outputPath, width, height, null))
            {
                return false;
            }
    
            // ThumbnailImg changes only when the screenshot call succeeds and the file exists;
            // otherwise it keeps its old value.
            if (File.Exists(outputPath))
            {
                this.ThumbnailImg = outputPath;
                return true;
            }
            return false;
        }
    }
}
