/*
 * MonoBehaviour base that publishes the most recently awakened instance as a static, null before
 * any Awake, and maps Unity's Awake, Start and OnDestroy to overridable Init, PostInit and Finish.
 */
using UnityEngine;

namespace MinoLix.Game
{
    public abstract class TSingletonComponent<T> : MonoBehaviour where T : TSingletonComponent<T>
    {
        static protected T instance = null;
        static public T Instance()
        {
            return instance;
        }


        private void Awake()
        {
            instance = this as T;
            Init();
        }

        private void Start()
        {
            PostInit();
        }

        private void OnDestroy()
        {
            Finish();
        }

        protected virtual void Init() { }

        protected virtual void PostInit() { }

        protected virtual void Finish() { }
    }
}
