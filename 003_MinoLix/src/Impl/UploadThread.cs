/*
 * An empty thread class, marked obsolete, whose Execute does nothing.
 */
using System;
using UnityEngine;

using MinoLix.ThreadMgr;

namespace MinoLix.Impl
{
	[Obsolete("")]
	public class UploadThread : AThread
	{
		public UploadThread()
		{
		}

		public override void Execute()
		{
		}
	}
}
