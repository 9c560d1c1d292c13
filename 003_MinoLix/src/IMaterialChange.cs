/*
 * Contract for applying a material with optional extra data; returns success.
 */
using MinoLix.DatabaseTableObj;
using MinoLix.Game;

namespace MinoLix
{
    interface IMaterialChange
    {
        bool ChangeMaterial(EmMaterial mat, object data = null);
    }
}
