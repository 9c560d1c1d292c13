/*
 * Delegate types for drag callbacks: a plain notification, and a handler for a dropped resource
 * with its material flag, owner, pose and hit object.
 */
using UnityEngine;
using MinoLix.UI;
using MinoLix.DatabaseTableObj;
using MinoLix.Game;
using MinoLix.Tool;
using MinoLix.HSAction;

namespace MinoLix.Game
{
    public delegate void OnDragCall();
    /// <summary>
    /// The default qRot, new Quaternion(), is all zeros and not the identity rotation.
    /// </summary>
    public delegate void OnDragResource(Resource dragRes, bool bIsMaterial, object objOwner = null, Vector3 vPos = new Vector3(), Quaternion qRot = new Quaternion(), Spawn3D hitObj = null);
}
