/*
 * Routes each polygon reported by the native builder to the Brush on the model's child at the
 * given sibling index; the brush may adjust the polygon's settings, and the polygon is then
 * recorded on it.
 */
using UnityEngine;

namespace alteNex.selroRex
{
    public abstract class PolygonFactory
    {
        public abstract bool OnPolygonCreated(BaseModel model, int siblingIndex, string brushName, string itemName, Vector3 normal, Vector3[] points,
                            Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName);
    }

    public class StandardPolyFactory : PolygonFactory
    {
        public override bool OnPolygonCreated(BaseModel model, int siblingIndex, string brushName, string itemName, Vector3 normal, Vector3[] points,
                            Vector2[] uvs, ref byte uvMode, ref int smoothingMask, ref int materialId, ref uint polyFlags, ref string materialName)
        {
            Transform child = model.transform.GetChild(siblingIndex);
            if (child == null)
            {
                return false;
            }
            Brush brush = child.GetComponent<Brush>();
            // The child's GameObject name must equal brushName; otherwise the polygon is rejected
            // without touching any brush.
            if (brush == null || brush.gameObject.name != brushName)
            {
                return false;
            }
            bool result = brush.OnPolygonCreated(itemName, normal, points, uvs, ref uvMode, ref smoothingMask, ref materialId, ref polyFlags, ref materialName);
            // Runs regardless of the brush's result, so the polygon is stored with any ref values
            // the brush changed; uvMode 0, 1 and 2 map to Measured, Fixed and FixedMeasured.
            brush.AddPolygon(points, normal, uvs, (int)polyFlags, (TexcoordMeatureType)uvMode, itemName);
            return result;
        }
    }
}
