/*
 * Mutable holder for a camera type and position; RenderTask creates one for each task.
 */
using System;
using UnityEngine;

namespace MinoLix
{
    public class CameraInfo
    {
        public ECameraType Type
        {
            get;
            set;
        }

        public Vector3 Position
        {
            get;
            set;
        }
    }
}
