/*
 * Tracks progress for a batch of 3D mesh loads. Callers raise the expected total through
 * AddResourceCount, and this object, registered as an observer on each LogicObject, counts loads
 * that succeed and loads that fail as those objects notify it. Two callbacks let the UI refresh
 * when the total grows and after each notification.
 */
using MinoLix.Game;
using MinoLix.UIMgr;
using UnityEngine;

namespace MinoLix.Tool
{
	public class ResourceLoadStatistical : IObserver
	{
		public System.Action InitUICallBack;
		public System.Action FinishCallBack;

		public int ResourceCount { get; private set; }
		int m_FinshedLoad;
		int m_Unfinished;
		public int GetFinshedLoad()
		{
			return m_FinshedLoad;
		}		

		public int GetUnfinished()
		{
			return m_Unfinished;
		}

		public void OnNotify(object sender, ObservedEvent e)
		{
			var entity = sender as LogicObject;

			if (entity != null)
			{
				if (e is Spawn3DMeshInited)
				{
					m_FinshedLoad++;
					// Detaching after a result means each object is counted at most once per
					// registration.
					entity.RemoveObserver(this);
				}
				else if (e is Spawn3DLoadFailed)
				{
					m_Unfinished++;
					entity.RemoveObserver(this);
				}
				// Runs for every notification from a LogicObject, including event types that
				// change neither counter.
				FinishCallBack?.Invoke();
			}
		}

		public string GetResourceStatisticalData()
		{
			return $"加载进度: {m_FinshedLoad}/{ResourceCount}";
		}

		public void AddResourceCount(int numberOf)
		{
			// Zero or negative amounts are ignored and do not fire InitUICallBack.
			if (numberOf <= 0)
				return;
			ResourceCount += numberOf;
			InitUICallBack?.Invoke();
		}

		public void Clear()
		{
			ResourceCount = 0;
			m_FinshedLoad = 0;
			m_Unfinished = 0;
		}
	}
}
