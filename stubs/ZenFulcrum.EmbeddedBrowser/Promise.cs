// Embedded browser stand-in: IPromise<T>, the answer to a call into the page, here already resolved.
using System;

namespace ZenFulcrum.EmbeddedBrowser
{
    public interface IPromise<T>
    {
        IPromise<T> Then(Action<T> onResolved);
    }

    public class Promise<T> : IPromise<T>
    {
        readonly T m_Value;

        public Promise(T value)
        {
            m_Value = value;
        }

        public IPromise<T> Then(Action<T> onResolved)
        {
            onResolved(m_Value);
            return this;
        }
    }
}
