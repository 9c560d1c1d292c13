/*
 * Renders the shared ScreenTexCamera on demand into an offscreen RenderTexture, with one
 * caller-supplied drawing action run after each render. Init must come before AddRenderCall or
 * StartRender, because it attaches the render component and sets the camera's target.
 */
using MinoLix.Core;
using UnityEngine;
using UnityEngine.UI;

namespace MinoLix.Tool
{
	public class ScreenShotTool : TSingleton<ScreenShotTool>
	{
		internal class CameraRender: UIMgr.ViewPresenter
		{
			public System.Action RenderAction { get; set; }
			/// <summary>
			/// Unity calls this on components of the camera after the camera renders, so the action
			/// draws over the rendered image.
			/// </summary>
			private void OnPostRender()
			{
				GLDraw.PreGLDraw();
				if (RenderAction != null)
					RenderAction.Invoke();
				GLDraw.PostGLDraw(false);
			}
		}

		RenderTexture m_renderTexture;
		CameraRender m_cameraRenderCompoment;
		public Camera Camera => Game.TSingletonComponent<Game.GlobalObjectHelper>.Instance().ScreenTexCamera;

		public void AddRenderCall(System.Action action)
		{
			// Replaces any earlier action, because only one is held.
			m_cameraRenderCompoment.RenderAction = action;
		}

		public void Init(int width, int height)
		{
			if (m_cameraRenderCompoment == null)
			{
				// The component is added only on the first Init, and later calls reuse it.
				m_cameraRenderCompoment = Camera.gameObject.AddComponent<CameraRender>();
			}

			// Every Init call makes a new texture and points the camera at it.
			m_renderTexture = new RenderTexture(width, height, 0);
			this.Camera.targetTexture = m_renderTexture;
		}

		public Texture GetRenderTexture()
		{
			return m_renderTexture;
		}

		public void StartRender()
		{
			// The camera is active only for this single manual render.
			Camera.gameObject.SetActive(true);
			Camera.Render();
			Camera.gameObject.SetActive(false);
		}

	}	
}
