/*
 * Holds one full-screen horizontal or vertical line in pixel coordinates, with a flag saying
 * whether it is set.
 */
using UnityEngine;

namespace MinoLix.OM
{
	public struct AdsorbLine 
	{
		public Vector2 Start;
		public Vector2 End;
		public bool Valid ;
		
		public void Reset()
		{
			// Only the flag is cleared; Start and End keep their old values.
			Valid = false;
		}

		public void SetHorizontal(float y)
		{
			Start = new Vector2 (0,y);
			End = new Vector2 (Screen.width,y);
			Valid = true;
		}
		
		public void SetVertical(float x)
		{
			Start = new Vector2 (x,0);
			End = new Vector2 (x,Screen.height);
			Valid = true;
		}
	}

}
