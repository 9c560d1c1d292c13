/*
 * Fire passes the stored user data and IsSuccess, which starts true, to the callback, and does
 * nothing when the callback is null.
 */
namespace MinoLix.Impl
{
    public class CommonListener : EventListener<CommonCallback>
    {
        public bool IsSuccess { get; set; }
        public CommonListener(CommonCallback callback, object userData) : base(callback, userData)
        {
            IsSuccess = true;
        }
        public override void Fire()
        {
            m_callback?.Invoke(m_userData, IsSuccess);
        }
    }
}
