/*
 * Marks a method as a native callback target through MonoPInvokeCallbackAttribute while also
 * recording its delegate type and a separate lookup name string.
 */
using UnityEngine;
using System;

namespace MinoLix.Game
{
    using AOT;

    public class FuncNameAttribute : MonoPInvokeCallbackAttribute
    {
        private Type m_FuncType;
        private string m_FuncName;
        public Type FuncType { get { return m_FuncType; } }
        public string FuncName { get { return m_FuncName; } }  //不一定与方法的名称相同

        public FuncNameAttribute(Type type, string name) : base(type)
        {
            m_FuncType = type;
            m_FuncName = name;
        }
    }
}
