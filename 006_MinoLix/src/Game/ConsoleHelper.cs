/*
 * Lets a text console call static methods marked with ConsoleAttribute. Init must run before any
 * command: it clears the registry and collects the tagged static methods, public or not, declared
 * on types in loaded assemblies whose names begin with "Assembly-CSharp". ExecuteCommand takes the
 * command name as the first array element, looks it up case-insensitively, converts the remaining
 * strings to the parameter types and invokes the method.
 */
using MinoLix.Core;
using MinoLix.Core.IO;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace MinoLix.Game
{
    public class ConsoleAttribute : Attribute
    {

    }
    public class ConsoleHelper : TSingleton<ConsoleHelper>
    {
        public void Init()
        {
            // Clearing first lets Init be called again without duplicating commands.
            m_Commands.Clear();
            var assemblyArray = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var assembly in assemblyArray)
            {
                // The prefix matches Unity's default script assemblies, including names such as
                // Assembly-CSharp-Editor and Assembly-CSharp-firstpass.
                if (assembly.FullName.StartsWith("Assembly-CSharp"))
                {
                    var typeArray = assembly.GetTypes();
                    foreach (var type in typeArray)
                    {
                        MethodInfo[] methods = type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                        for (int i = 0; i < methods.Length; ++i)
                        {
                            if (Attribute.IsDefined(methods[i], typeof(ConsoleAttribute)))
                            {
                                // Names collide case-insensitively, so Test and test count as one
                                // command, and the first one found in scan order is kept.
                                if (GetExistCommand(methods[i].Name) != null)
                                {
                                    StaticLogger.Warning($"Command named '{methods[i].Name}' is repeated, use the first one.");
                                    continue;
                                }
                                m_Commands.Add(methods[i]);
                            }
                        }
                    }
                }
            }
        }
        public void ExecuteCommand(string[] args)
        {
            if (args == null || args.Length < 1)
            {
                StaticLogger.Error("[Console.ExecuteCommand] invalid arguments.");
                return;
            }
            MethodInfo func = GetExistCommand(args[0]);
            if (null == func)
            {
                StaticLogger.Warning("[Console.ExecuteCommand] command " + args[0] + " is not found.");
                return;
            }

            var paramInfoArray = func.GetParameters();
            // && binds tighter than ||, so this branch means a parameterless method called with no
            // extra arguments. A parameterless method given extra arguments falls through to the
            // mismatch error.
            if (paramInfoArray == null || paramInfoArray.Length == 0 && args.Length == 1)
            {
                func.Invoke(null, new object[0]);
            }
            else if (paramInfoArray.Length == args.Length - 1)
            {
                try
                {
                    object[] inParamsArr = new object[paramInfoArray.Length];
                    for (int i = 0; i < paramInfoArray.Length; ++i)
                    {
                        // Each string goes through the TypeDescriptor converter for its parameter
                        // type, so "42" becomes 42 for an int. A string that cannot be converted
                        // throws, the catch below logs it, and the method is not invoked.
                        inParamsArr[i] = System.ComponentModel.TypeDescriptor.GetConverter(paramInfoArray[i].ParameterType).ConvertFrom(args[i + 1]);
                    }
                    func.Invoke(null, inParamsArr);
                }
                catch(Exception e)
                {
                    StaticLogger.Error($"[Console.ExecuteCommand] {e.Message}");
                }
            }
            else
            {
                StaticLogger.Error($"[Console.ExecuteCommand] arguments does not match.");
            }
        }
        private MethodInfo GetExistCommand(string strCommand)
        {
            return m_Commands.Find((MethodInfo info) =>
            {
                return info.Name.Equals(strCommand, StringComparison.OrdinalIgnoreCase);
            });
        }
        /// <summary>
        /// Sample command: the input {"test", "hi"} logs "Test Command: hi".
        /// </summary>
        [Console]
        static void Test(string test)
        {
            StaticLogger.Info("Test Command: " + test);
        }

        /// <summary>
        /// Registered commands in scan order; GetExistCommand returns the first match.
        /// </summary>
        List<MethodInfo> m_Commands = new List<MethodInfo>();
    }
}
