/*
 * Base class for molding pieces; its Spawn places one CeilingLineData as a child piece of a
 * CeilingLine.
 */
using UnityEngine;

namespace MinoLix.Game
{
    public class CeilingLinePart: Spawn3D
    {
        public override void OnMeshInited(GameObject obj)
        {
            base.OnMeshInited(obj);
        }

        public static T Spawn<T>(CeilingLine owner,CeilingLineData data,string filePath,string loadName,Vector3 size) where T :CeilingLinePart
        {
            // LookRotation points local z along Direction with world up, so a straight's scale z
            // stretches along its edge.
            Quaternion curQuaternion = Quaternion.LookRotation(data.Direction, Vector3.up);
            T part = Spawn3D.Spawn<T>(owner, filePath, loadName, size, data.Pos, curQuaternion, data.Scale, data, PlaceType.Unmovable);
            // Setting parent keeps the world pose already computed.
            part.GetTransform().parent = owner.GetTransform();
            return part;
        }
    }
}
