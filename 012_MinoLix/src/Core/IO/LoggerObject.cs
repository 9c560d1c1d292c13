using UnityEngine;

namespace MinoLix.Core.IO
{
    /// <summary>
    /// A scene logger: SystemManager takes it from its own object and, when Init succeeds,
    /// publishes it as StaticLogger.logger.
    /// </summary>
    public abstract class LoggerObject : MonoBehaviour
    {
        public abstract bool Init();
        public abstract void UnInit();
        public abstract void Info(string format, params object[] args);
        public abstract void Info(object message);
        public abstract void Warning(string format, params object[] args);
        public abstract void Warning(object message);
        public abstract void Error(string format, params object[] args);
        public abstract void Error(object message);
    }
}
