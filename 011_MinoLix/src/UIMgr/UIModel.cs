/*
 * Dirty flag for view models: PostChanged sets it, and IsChanged reads and clears it under one
 * lock, so each change is reported once.
 */
using UnityEngine;

namespace MinoLix.UIMgr
{
	/// <summary>
	/// 界面上需要显示的属性
	/// 业务层的业务对象提取出属性，组合成Model
	///		f(属性，属性，属性，....)---->Model
	/// </summary>	
	public abstract class UIModel
	{
		protected bool m_bChanged = false;
		private object m_objChanged = new object();
		public void PostChanged()
		{
			lock (m_objChanged)
				m_bChanged = true;
		}
		//判断是否有脏数据
		public bool IsChanged()
		{
			lock (m_objChanged)
			{
				bool ret = m_bChanged;
				m_bChanged = false;
				return ret;
			}
		}
		public T Cast<T>() where T : UIModel
		{
			return this as T;
		}
	};
}
