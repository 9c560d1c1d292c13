/*
 * Ties a Unity object to its LogicObject owner; GetNormal gives the normalized up axis only for
 * Area or WallFaceArea owners, otherwise zero.
 */
using UnityEngine;

namespace MinoLix.Game
{
    public class CustomMesh : MonoBehaviour
    {
        public LogicObject Owner
        {
            get;
            set;
        }

        public Vector3 GetNormal()
        {
            if (Owner is HouseManager.Area || Owner is WallFace.WallFaceArea)
                return transform.up.normalized;

            return Vector3.zero;
        }
    }
}
