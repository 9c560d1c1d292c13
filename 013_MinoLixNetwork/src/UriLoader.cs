using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using MinoLix.Core.IO;
 
namespace MinoLix.Network
{
	/// <summary>
	/// Class for handling downloading of data from the local or remote server.
	/// </summary>
 	public class UriLoader : CustomYieldInstruction, IDisposable
	{
		private UnityWebRequest m_Request;


		/// <summary>
		/// See CustomYieldInstruction.keepWaiting.
		/// </summary>
		public override bool keepWaiting
		{
			get
			{
				// Returning false after Dispose lets a yielding coroutine resume instead of
				// waiting forever.
				return m_Request != null && !m_Request.isDone;
			}
		}


		/// <summary>
		/// url as passed in when creating the download or the redirected URL if the server sendt a redirect header.
		/// </summary>
		// Note: only valid before www is disposed (or implicitly when it goes out of scope)
		public string url
		{
			get { return m_Request.url; }
		}


		/// <summary>
		/// The number of bytes downloaded from the server or cache.
		/// </summary>
		// Note: only valid before www is disposed (or implicitly when it goes out of scope)
		public int bytesDownloaded
		{
			// downloadedBytes is unsigned 64-bit, so the cast wraps for downloads of 2 GB or more.
			get { return (int)m_Request.downloadedBytes; }
		}


		/// <summary>
		/// The returned data as byte array.
		/// </summary>
		// Note: only valid before www is disposed (or implicitly when it goes out of scope)
		public byte[] bytes
		{
			get
			{
				if (!WaitUntilDoneIfPossible())
					return new byte[0];

				// A network error yields an empty array, while an HTTP error status still returns
				// whatever body was received.
				if (m_Request.isNetworkError)
					return new byte[0];

				DownloadHandler dh = m_Request.downloadHandler;
				if(dh == null)
					return new byte[0];

				return dh.data; 
			}
		}


		/// <summary>
		/// If there is an error and the download has completed, this contains the error message, otherwise
		/// null is returned. Also on HTTP error codes errors are returned.
		/// </summary>
		// Note: only valid before www is disposed (or implicitly when it goes out of scope)
		public string error
		{
			get
			{
				if (!m_Request.isDone)
					return null;

				if (m_Request.isNetworkError)
					return m_Request.error;

				// HTTP codes
				if (m_Request.responseCode >= 400)
					return string.Format("http code {0}", m_Request.responseCode);

				return null;
			}
		}


		/// <summary>
		/// True if the download has completed, either with or without success.
		/// </summary>
		public bool isDone
		{
			get { return m_Request.isDone; }
		}


		/// <summary>
		/// Value in range from 0 to 1, where 0 denotes nothing is downloaded and 1
		/// the full asset has been downloaded. Negative values reported by the
		/// request are clamped to 0.
		/// </summary>
		public float progress
		{
			get
			{
				float p = m_Request.downloadProgress;
				if (p < 0)
					p = 0;

				return p; 
			}
		}

		
		/// <summary>
		/// Start an download of the specified URI. The application is not paused to wait for completion.
		/// </summary>
		/// <param name="uri">Relative or absolute URI to fetch, for example http://server.example/index.html</param>
		public UriLoader(string uri)
		{
			// UnityWebRequest.Get supplies its own download handler, so no buffer is attached
			// here.
			m_Request = UnityWebRequest.Get(uri);
            m_Request.SendWebRequest();
        }
		
		/// <summary>
		/// Start an download of the specified URI. The application is not paused to wait for completion.
		/// </summary>
		/// <param name="url">Relative or absolute URI to fetch, for example http://server.example/index.html</param>
		/// <param name="postData">The payload for the url call. This does enable POST for the invocation.</param>
		public UriLoader(string url, byte[] postData)
		{
			m_Request = new UnityWebRequest(url, "POST");
			// Chunked transfer is off so the body is sent in one piece with a known length.
			m_Request.chunkedTransfer = false;
			UploadHandler uploadHandler = new UploadHandlerRaw(postData);
            uploadHandler.contentType = "application/x-www-form-urlencoded";
            m_Request.uploadHandler = uploadHandler;
            m_Request.downloadHandler = new DownloadHandlerBuffer();
            m_Request.SendWebRequest();
        }

        /// <summary>
		/// Start an download of the specified URI. The application is not paused to wait for completion.
		/// </summary>
		/// <param name="url">Relative or absolute URI to fetch, for example http://server.example/index.html</param>
		/// <param name="postData">The payload for the url call. This does enable POST for the invocation. If null is set, then POST will not be enabled.</param>
		/// <param name="headers">Any custom header to be set for the webrequest.</param>
		public UriLoader(string url, byte[] postData, Dictionary<string, string> headers)
		{
			// A null payload selects GET, but an upload handler is still attached below.
			string requestMethod = postData == null ? "GET" : "POST"; 
			m_Request = new UnityWebRequest(url, requestMethod);
			m_Request.chunkedTransfer = false;
			UploadHandler uploadHandler = new UploadHandlerRaw(postData);
            uploadHandler.contentType = "application/x-www-form-urlencoded";
            m_Request.uploadHandler = uploadHandler;
            m_Request.downloadHandler = new DownloadHandlerBuffer();

            // A null headers dictionary throws here, before the request is sent.
            foreach (var header in headers)
				m_Request.SetRequestHeader(header.Key, header.Value);
			
			m_Request.SendWebRequest();
		}

		/// <summary>
		/// Closes the download stream and releases resources associated with the download.
		/// 
		/// Since objects are not released until the garbage collection, you can use Dispose
		/// to release the resources earlier.
		/// </summary>
		public void Dispose()
		{
			if (m_Request != null)
			{
				// Setting the field to null makes a second Dispose call do nothing, but afterwards
				// most properties throw instead of returning a value.
				m_Request.Dispose();
				m_Request = null;
			}
		}

		
		
		private bool WaitUntilDoneIfPossible()
		{
			if (m_Request.isDone)
				return true;
			
			// This reads the url property, which throws once Dispose has cleared m_Request.
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				// This is a busy-wait on the calling thread with no timeout; it relies on local
				// file requests finishing on their own.
				while (m_Request.isDone == false) {}
				return true;
			}
			
			StaticLogger.Error("You are trying to load data from a www stream which has not completed the download yet.\nYou need to yield the download or wait until isDone returns true.");
			return false;
		}


		/// <summary>
		/// Returns a Texture2D containing the image from the URL.
		/// The texture is marked as readable and can be accessed by scripts.
		/// </summary>
		public Texture2D texture
		{
			get
			{
				return CreateTextureFromDownloadedData(false);
			}
		}
		

        /// <summary>
        /// Returns a Texture2D containing the image from the URL.
        /// As an optimization, the Texture2D is marked as 'non-readable' after uploading its contents to the GPU.
        /// </summary>
        public Texture2D textureNonReadable
		{
			get
			{
				return CreateTextureFromDownloadedData(true);
			}
		}
		

		Texture2D CreateTextureFromDownloadedData(bool markNonReadable)
		{
			// An unfinished remote request yields a fresh 2x2 texture rather than null, unlike the
			// network-error and missing-handler cases below.
			if (!WaitUntilDoneIfPossible())
				return new Texture2D(2, 2);

			if (m_Request.isNetworkError)
				return null;

			DownloadHandler dh = m_Request.downloadHandler;
			if (dh == null)
				return null;

			// The 2x2 size is a placeholder; LoadImage resizes the texture to match the decoded
			// image.
			var tex = new Texture2D(2, 2);
			tex.LoadImage(dh.data, markNonReadable);
			return tex;
		}
	}
}
