/*
 * Scene type with fixed values: HRAY is 0 and VRAY is 1.
 */
using MinoLix.Edit3D;

namespace MinoLix.Exporter
{
    enum ESceneType
    {
        HRAY = 0,
        VRAY = 1,
    }
}
