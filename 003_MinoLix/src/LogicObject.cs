/*
 * Base for scene objects that carry an owner chain, a deleted flag, a selection flag and a list of
 * observers. Each constructor names the instance after its runtime type plus a per-type counter
 * held in a static table. DeleteMe, Recover and ForceDestroy set or clear the deleted flag and
 * notify observers with the matching marker event. Coroutines run on SystemManager, and
 * ChangeMaterial loads through MaterialManager, which calls back into ChangeMaterialPure.
 */
using MinoLix.DataMgr;
using MinoLix.Game;
using System;
using System.Collections;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;
using PritaDex.Utility;
using MinoLix.UI;
using MinoLix.Core;

namespace MinoLix
{
    public abstract class LogicObject : ISerializable, ICoroutineHelper, IObserved, IMaterialChange
    {
        /// <summary>
        /// Per-type counter holding the last index handed out, shared by all subclasses.
        /// </summary>
        private static Dictionary<System.Type, int> m_InstanceCount = new Dictionary<Type, int>();

        protected LogicObject m_Owner = null;
        protected bool m_bDeleteMe = false;

        private bool m_bIsSelected = false;
        //当前物体是否被选中
        public bool IsSelected
        {
            get
            {
                return m_bIsSelected;
            }
            set
            {
                m_bIsSelected = value;
            }
        }

        //当列表控件中储存指向此物体的“值”时，需要在Listview.ItemViewInfo中指定m_strType为m_strName
        //以便在列表控件使用了缓存机制时，可以通过Listview.GetItemViewByName查找到对应的view
        protected string m_strName = "";

        protected List<IObserver> m_Observers = new List<IObserver>();
        public LogicObject()
        {
            Type type = this.GetType();

            // The first instance of a type gets index 0 and later ones get 1, 2, and so on: two
            // new objects of one type are named "<type>_0" and "<type>_1".
            if (m_InstanceCount.ContainsKey(type))
            {
                ++m_InstanceCount[type];
                
            }
            else
            {
                m_InstanceCount[type] = 0;
            }
            this.m_strName = string.Format("{0}_{1}", type.ToString(), m_InstanceCount[type]);
        }

        /// <summary>
        /// Only types that already have a counter are changed, and the next constructor then uses
        /// newCount + 1.
        /// </summary>
        public static void UpdateInstanceCount(System.Type type, int newCount)
        {
            if (m_InstanceCount.ContainsKey(type))
            {
                m_InstanceCount[type] = newCount;
            }
        }

        /// <summary>
        /// After clearing, naming restarts at _0 for every type.
        /// </summary>
        public static void ClearInstanceCount()
        {
            m_InstanceCount.Clear();
        }

        public void SetName(string strName)
        {
            this.m_strName = strName;
        }

        public int GetCurrentNameCount()
        {
            // Parses the text after the first underscore. Int32.Parse throws if that text is not
            // an integer, for example after SetName with a free-form name.
            int iIndex = m_strName.IndexOf("_");
            return Int32.Parse(m_strName.Substring(iIndex + 1));
        }

        public static T Cast<T>(LogicObject obj) where T : LogicObject
        {
            // Returns null when obj is not a T.
            return obj as T;
        }

        public virtual T GetOwner<T>() where T : LogicObject
        {
            return Cast<T>(m_Owner);
        }

        public virtual void SetOwner(LogicObject Owner)
        {
            m_Owner = Owner;
        }

        public virtual void DeleteMe()
        {
            this.IsSelected = false;
            m_bDeleteMe = true;
            Notify(new ObjDeleteEvent());
        }
        public virtual void Recover()
        {
            m_bDeleteMe = false;
            Notify(new ObjRecoverEvent());
        }
        public virtual bool IsDeleted()
        {
            return m_bDeleteMe;
        }

        /// <summary>
        /// Unlike DeleteMe, this leaves the selection flag alone and sends the destroy event.
        /// </summary>
        public virtual void ForceDestroy()
        {
            m_bDeleteMe = true;
            Notify(new ObjDestroyEvent());
        }

        //子类重写此方法
        public virtual string GetName()
        {
            return m_strName;
        }

        //子类可扩展参数，序列化基类
        public virtual void SerializeOut(XmlDocument doc, XmlNode parent)
        {

        }
        
        public virtual bool SerializeIn(XmlDocument doc, XmlNode parent)
        {
            return false;
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return TSingletonComponent<MinoLix.Game.SystemManager>.Instance().StartCoroutine(routine);
        }

        public void AddObserver(IObserver observer)
        {
            StaticFuncs.ListAddUnique<IObserver>(ref m_Observers, observer);
        }

        public void RemoveObserver(IObserver observer)
        {
            m_Observers.Remove(observer);
        }

        public void Notify(ObservedEvent e)
        {
            // Iterates over a copy, so an observer may add or remove observers inside OnNotify
            // without disturbing this loop.
            var observers = this.Observers;
            for (int i = 0; i < observers.Count; ++i)
            {
                observers[i].OnNotify(this, e);
            }
        }

        /// <summary>
        /// 每个含有材质的模块都应当实现此接口
        /// </summary>
        public virtual bool ChangeMaterial(EmMaterial mat, object data = null)
        {
            if (mat == null)
            {
                Debug.LogError("try change material is null, change failed, name ： " + m_strName);
                return false;
            }
            // True means only that the load was requested; the material is applied later, when
            // MaterialManager calls ChangeMaterialPure with data.
            TSingleton<MaterialManager>.Instance().AsyncLoadMaterial(mat, this, ChangeMaterialPure, data);
            return true;
        }

        public virtual void ChangeMaterialPure(EmMaterial mat, object data)
        {
            // The base version throws, so a subclass that relies on ChangeMaterial must override
            // this.
            throw new NotSupportedException("try change material, but 'ChangeMaterialPure' not implemented. name : " + m_strName);
        }

        public List<IObserver> Observers
        {
            get
            {
                // Each read builds a new list, so changing it does not touch the registered
                // observers.
                return new List<IObserver>(m_Observers);
            }
        }

        /// <summary>
        /// 获取顶级父亲
        /// </summary>
        public LogicObject GetTopOwner()
        {
            // Returns null for an object without an owner, not the object itself.
            LogicObject parent = null;
            if (this.m_Owner != null)
            {
                parent = this.m_Owner;
                while (parent.m_Owner != null)
                {
                    parent = parent.m_Owner;
                }
            }
                
            return parent;
        }

        /// <summary>
        /// 判断是否具有某个父亲节点
        /// </summary>
        public bool HasOwner(LogicObject owner)
        {
            // Starts at this object, so x.HasOwner(x) is true; a null owner is never matched.
            for (LogicObject parent = this; parent != null; parent = parent.m_Owner)
            {
                if (parent == owner)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
