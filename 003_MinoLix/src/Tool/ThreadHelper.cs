/*
 * Static entry point for network transfers. It keeps one factory for each downloader category plus
 * an upload factory, sets up the download factories in Init, hands out typed downloaders and
 * uploaders from them, and clears them all in UnInit. Each Create method passes its arguments
 * unchanged to the matching factory. The generic type must derive from that factory's base type.
 */
using MinoLix.Game;
using MinoLix.Impl;
using MinoLix.Network;
using MinoLix.UIMgr;
using UnityEngine;
using UnityEngine.UI;
namespace MinoLix.Tool
{
	class ThreadHelper
	{
		public static void Init()
		{
			//初始化线程 
			s_ImageDownloader.CreateDownloader(5);
			s_ResDownloader.CreateDownloader(5);
			s_HouseDownloader.CreateDownloader(5);
			s_DesignDownloader.CreateDownloader(5);
			// The general-purpose factory is given 1, while the four category factories are each
			// given 5.
			s_NormalDownloader.CreateDownloader(1);

		}

		public static T CreateImageDownloader<T>(params object[] args) where T : ImageDownloader
		{
			return s_ImageDownloader.CreateAsyncDownloader<T>(args);
		}

		public static T CreateHouseDownloader<T>(params object[] args) where T : HouseDownloader
		{
			return s_HouseDownloader.CreateAsyncDownloader<T>(args);
		}

		public static T CreateDesignDownloader<T>(params object[] args) where T : DesignDownloader
		{
			return s_DesignDownloader.CreateAsyncDownloader<T>(args);
		}

		public static T CreateResDownloader<T>(params object[] args) where T : ResourceDownloader
		{
			return s_ResDownloader.CreateAsyncDownloader<T>(args);
		}

		public static T CreateNormalDownloader<T>(params object[] args) where T : Downloader
		{
			// Any Downloader subtype is accepted here. PostNormalDownload uses the base type
			// itself.
			return s_NormalDownloader.CreateAsyncDownloader<T>(args);
		}

		public static T CreateUploader<T>(params object[] args) where T : Uploader
		{
			// Uploaders come from a separate factory that Init does not set up but UnInit clears.
			return s_UploadFactory.CreateAsyncUploader<T>(args);
		}


		public static void UnInit()
		{
			s_ImageDownloader.Clear();
			s_ResDownloader.Clear();
			s_HouseDownloader.Clear();
			s_DesignDownloader.Clear();
			s_NormalDownloader.Clear();
			s_UploadFactory.Clear();
		}

		public static Downloader PostNormalDownload(string url, string destFilePath, int nTimeout = 5000)
		{
			// Passes the url, the destination path and the timeout, in that order, as the factory
			// arguments.
			return CreateNormalDownloader<Downloader>(url, destFilePath, nTimeout);
		}

		/// <summary>
		/// Static initializers create every factory when the class is first used, so these fields
		/// are already set before Init runs.
		/// </summary>
		static DownloadFactory<ImageDownloader> s_ImageDownloader = new DownloadFactory<ImageDownloader>();
		static DownloadFactory<ResourceDownloader> s_ResDownloader = new DownloadFactory<ResourceDownloader>();
		static DownloadFactory<HouseDownloader> s_HouseDownloader = new DownloadFactory<HouseDownloader>();
		static DownloadFactory<DesignDownloader> s_DesignDownloader = new DownloadFactory<DesignDownloader>();
		static DownloadFactory<Downloader> s_NormalDownloader = new DownloadFactory<Downloader>();
		static UploadFactory s_UploadFactory = new UploadFactory();
	}
}
