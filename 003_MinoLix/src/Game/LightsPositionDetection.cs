/*
 * Moves the current floor's downward-facing lights vertically onto whatever lies above them.
 * ResetLightsPos picks the lights, and GetLightPosition casts a ray straight up to choose the new
 * height. The height becomes the underside of a drop ceiling or sits just below a hit polygon.
 * Only y changes.
 */
using MinoLix.Core;
using MinoLix.Game.HouseManager;
using UnityEngine;

namespace MinoLix.Game
{
    class LightsPositionDetection : TSingleton<LightsPositionDetection>
    {
        /// <summary>
        /// 移动所有当前那个楼层的灯
        /// </summary>
        public void ResetLightsPos()
        {
            var lights = House.Instance().GetCurrentFloor().GetAllLights(false);
            for (int i = 0; i < lights.Count; i++)
            {
                // A dot product above 0.75 keeps only lights whose forward axis is within about 41
                // degrees of straight down.
                if (Vector3.Dot(lights[i].GetTransform().forward, Vector3.down) > 0.75f)
                {
                    var pos = lights[i].GetPosition();
                    // The ray starts 0.5 below the light, so a surface level with the light is
                    // still hit.
                    Vector3 origin = new Vector3(pos.x, pos.y - 0.5f, pos.z);
                    Vector3 lightPos = GetLightPosition(origin, pos);
                    lights[i].SetPosition(lightPos);
                }
            }
        }

        /// <summary>
        /// 从灯向上检查，应该移动到哪个位置
        /// </summary>
        public Vector3 GetLightPosition(Vector3 origin, Vector3 lightPos)
        {
            Vector3 res = lightPos;
            Ray ray = new Ray(origin, Vector3.up);
            if (HitCheck.HSRaycast(ray, out var resout, HitCheck.DefaultCheckedLayers))
            {
                Spawn3D hitobject = resout.HitObject3D;
                if (hitobject != null)
                {
                    SpawnInfo info = hitobject.GetSpawnInfo();
                    //吊顶
                    if (info.GetPlaceType() == PlaceType.DropCeiling)
                    {
                        Vector3 placesize = info.GetSize();
                        Vector3 placepos = info.GetPosition();
                        // Example: a drop ceiling at y 3.0 with size y 0.2 puts the light at 2.8.
                        res = new Vector3(res.x, placepos.y - placesize.y, res.z);
                    }
                }
                else if (resout.HitPolygon != null)
                {
                    var hitpoint = resout.HitInfo.point;
                    // Example: a polygon hit at y 2.8 gives 2.73.
                    res = new Vector3(res.x, hitpoint.y - 0.07f, res.z);
                }

            }
            // With no hit, or a hit object that is not a drop ceiling, the original lightPos comes
            // back unchanged.
            return res;
        }
    }
}
