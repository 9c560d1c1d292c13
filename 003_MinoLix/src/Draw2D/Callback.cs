/*
 * Delegate types that report a length and convert points between screen and meter coordinates.
 */
using UnityEngine;


namespace MinoLix.Draw2D
{
    public delegate void DelSetLength(float fLength);
    public delegate Vector2 DelScreenToMeter(Vector2 vec);
    public delegate Vector2 DelMeterToScreen(Vector2 vec);
}
