using MinoLix.CameraMgr;
using MinoLix.Core;
using UnityEngine;

namespace MinoLix.Game
{
    /// <summary>
    /// 让所挂的物体朝向相机
    /// </summary>
    public class LookAtCamera : MonoBehaviour
    {
        // Update is called once per frame
        void Update()
        {
            // Runs every frame and aims at the camera's position, so the object also tilts up or
            // down.
            transform.LookAt(TSingleton<CameraManager>.Instance().GetCamera().transform);
        }
    }
}
