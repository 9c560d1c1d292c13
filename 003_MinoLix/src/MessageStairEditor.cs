/*
 * Empty event types for stair changes; observers tell them apart by type alone, since they carry
 * no data.
 */
using UnityEngine;
using MinoLix.Core;
using MinoLix.UIMgr;
using MinoLix.DataMgr;

namespace MinoLix
{
	namespace Game.Stair
	{
		///<summary>
		///stair properties changed notify
		///</summary>
		public class StairPropertyChanged : ObservedEvent
		{
		}

		public class StepHeightChanged : ObservedEvent
		{
		}

		public class StepNumberChanged : ObservedEvent
		{
		}
	}
}
