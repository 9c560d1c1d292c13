/*
 * Callback signatures taking caller-supplied user data, one also reporting success.
 */
namespace MinoLix.Impl
{
    public delegate void CommonCallback(object userData, bool bSuccess);
    public delegate void SimpleCallback(object userData);
}
