/*
 * An empty LogicObject subtype with only a parameterless constructor.
 */
using UnityEngine;
using MinoLix.Core;

namespace MinoLix.Game
{
    public class Object3D : LogicObject
    {
        public Object3D()
        {

        }
    }
}
