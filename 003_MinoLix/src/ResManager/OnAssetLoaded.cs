/*
 * Signature of a Resource load callback, passing the caller's userData and a success flag.
 */
using MinoLix.DatabaseTableObj;

namespace MinoLix.ResManager
{
    public delegate void OnAssetLoaded(Resource res, object userData, bool bSuccess);
}
