/*
 * Uploads one main JPEG plus optional background images in a single form, each under the field
 * "img[]", and passes the returned URLs and data to an UploadImgFileEvent. One constructor takes a
 * single background path and the other takes a list. InitValues attaches the main file first, then
 * the single path, then each non-empty list entry. AnalyseResult fills the event's Data, Urls and
 * BgPathUrl on success, and FinishUpload marks failures and dispatches the event for every
 * outcome.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using LitJson;
using MinoLix.Core;
using MinoLix.UIMgr;
using MinoLix.Network;
using MinoLix.Tool;
using MinoLix.Setting;
using MinoLix.Edit3D;

using MinoLix.Game.Event;

namespace MinoLix.Impl
{
	internal class UploadImageFile : BaseEmUploader
	{
		private string m_strFilePath;

		/// <summary>
		/// Holds every URL from the reply in reply order. GetUrls returns this list, and the event
		/// receives the same list object.
		/// </summary>
		protected List<string> m_lstStrUrl = new List<string>();
		protected string m_strData = "";
		protected int m_nErrorcode;
		private UploadImgFileEvent eventBase;
		private string m_bgFilePath;
		/// <summary>
		/// Starts as an empty list, so the single-path constructor leaves zero entries to loop over
		/// in InitValues and AnalyseResult.
		/// </summary>
		private List<string> m_bgFilePaths = new List<string>();

		private Dictionary<string, string> m_dicBgPathUrl = new Dictionary<string, string>();
		public UploadImageFile(string url, string filePath, string bgFilePath, UploadImgFileEvent eb) : base(url, 5000)
		{
			eventBase = eb;
			SetWriteTimeout(5000);
			SetReadTimeout(5000);
			m_strFilePath = filePath;
			m_bgFilePath = bgFilePath;
		}
		public UploadImageFile(string url, string filePath, List<string> bgFilePaths, UploadImgFileEvent eb) : base(url, 5000)
		{
			eventBase = eb;
			SetWriteTimeout(5000);
			SetReadTimeout(5000);
			m_strFilePath = filePath;
			m_bgFilePaths = bgFilePaths;
		}
		public override void InitValues()
		{
			base.InitValues();
			AddFile(m_strFilePath, "img[]", false, "image/jpeg");
			if (!String.IsNullOrEmpty(m_bgFilePath))
			{
				AddFile(m_bgFilePath, "img[]", false, "image/jpeg");
			}

			for (int i = 0; i < m_bgFilePaths.Count; i++)
			{
				if (!String.IsNullOrEmpty(m_bgFilePaths[i]))
				{
					AddFile(m_bgFilePaths[i], "img[]", false, "image/jpeg");
				}
			}
		}
		protected override MinoLix.Network.UploadState AnalyseResult(string strRecieve)
		{
			JsonData jsonData = JsonMapper.ToObject(strRecieve);
			if (jsonData["errorcode"].ToString() == "0")
			{
				// Empty paths were never attached in InitValues, so they are filtered out here to
				// keep the indices aligned with the upload order.
				List<string> sentBgPaths = m_bgFilePaths.FindAll(p => !String.IsNullOrEmpty(p));
				for (int i = 0; i < jsonData["data"]["url"].Count; i++)
				{
					m_lstStrUrl.Add(jsonData["data"]["url"][i].ToString());
					// URL i (from 1 up) is paired with non-empty background path i-1, so this mapping holds
					// only when the list overload is used. With paths [a,b] and urls [u0,u1,u2], a
					// maps to u1 and b maps to u2.
					if (i >= 1 && sentBgPaths.Count > 0 && ((i - 1) < sentBgPaths.Count))
					{
						m_dicBgPathUrl.Add(sentBgPaths[i - 1], jsonData["data"]["url"][i].ToString());
					}
				}
				// The nested data object is re-serialized to JSON text and passed on unparsed.
				m_strData = jsonData["data"]["data"].ToJson();

				eventBase.Data = m_strData;
                eventBase.Urls = m_lstStrUrl;
                eventBase.BgPathUrl = m_dicBgPathUrl;

				eventBase.Success = true;
				return UploadState.UPLOAD_SUCCESS;
			}
			Debug.Log("errorcode:" + jsonData["errorcode"].ToString() + "_msg:" + jsonData["msg"].ToString());
			m_nErrorcode = System.Convert.ToInt32(jsonData["errorcode"].ToString());
			m_strError = jsonData["msg"].ToString();
			// A failed upload also clears the OpenOrder flag on the Edit3D model.
			TSingleton<UIController>.Instance().GetModel<Edit3DView, Edit3DModel>().OpenOrder = false;

			if (jsonData["errorcode"].ToString() == "30002")
			{
				Debug.Log("nonce error");
			}

			return UploadState.UPLOAD_FAILED;
		}

		protected override void FinishUpload(MinoLix.Network.UploadState eState)
		{
			if (eState != UploadState.UPLOAD_SUCCESS)
			{
				eventBase.Success = false;
				eventBase.ErrorMessage = m_strError;
			}

            TSingleton<EventDispatcher>.Instance().DispatchEvent(eventBase);
        }

		public int GetErrorcode()
		{
			return m_nErrorcode;
		}

		public List<string> GetUrls()
		{
			return m_lstStrUrl;
		}
	}




}
