/*
 * Fire hands only the stored user data to the callback, and skips a null callback.
 */
namespace MinoLix.Impl
{
    public class SimpleListener : EventListener<SimpleCallback>
    {
        public SimpleListener(SimpleCallback callback, object userData) : base(callback, userData) { }
        public override void Fire()
        {
            m_callback?.Invoke(m_userData);
        }
    }
}
