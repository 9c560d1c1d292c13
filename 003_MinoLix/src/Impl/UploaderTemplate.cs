/*
 * Shows the minimal shape of an uploader. It has a fixed URL and a five second timeout in the
 * constructor, a custom header in InitHeaders, two form values and a file in InitValues, and
 * overrides of AnalyseResult and FinishUpload that only log. TestUpload creates it through
 * ThreadHelper.CreateUploader.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using LitJson;
using MinoLix.Core;
using MinoLix.Network;
using MinoLix.Tool;

namespace MinoLix.Impl
{
	/// <summary>
	/// 上传器模板示例
	/// </summary>
	public class UploaderTemplate : BaseEmUploader
	{
		/// <summary>
		/// 随便写的，上传数据
		/// </summary>
		private string m_uploadData = "this is a test string.";

		/// <summary>
		/// 构造函数 - 设置上传地址，以及连接时间
		/// </summary>
		public UploaderTemplate() : base("https://rc.sample.example/index.php?r=api/test.upload", 5000)
		{
		}

		/// <summary>
		//  初始化自定义的header(如果需要)
		/// </summary>
		public override void InitHeaders()
		{
			base.InitHeaders();
			base.AddHeader("myhead", new DataVariant(1), true);
		}

		/// <summary>
		/// 初始化自定义的 表单数据(如果需要)和 图片上传(如果需要)
		/// </summary>
		public override void InitValues()
		{
			AddValue("data", new DataVariant(m_uploadData), true);
			AddValue("test1", new DataVariant(1024), true);
			base.AddFile(@"D:\test.jpg", "file", true, "image/jpeg");
		}

		/// <summary>
		/// 上传完成后流程基类会调用此函数
		/// </summary>
		/// <param name="eState"></param>
		protected override void FinishUpload(MinoLix.Network.UploadState eState)
		{
			Debug.Log(GetName() + " finish with " + eState + " Exception: " + m_strError);
		}

		/// <summary>
		/// 返回结果
		/// </summary>
		/// <param name="strRecieve"></param>
		/// <returns></returns>
		protected override MinoLix.Network.UploadState AnalyseResult(string strRecieve)
		{
			Debug.Log(GetName() + " return " + strRecieve);
			// Any reply counts as success, even an error or a null one.
			return UploadState.UPLOAD_SUCCESS;
		}

		public static void TestUpload()
		{
			// The returned uploader is discarded, so the result can be seen only in the log lines.
			ThreadHelper.CreateUploader<UploaderTemplate>();
		}
	}
}
