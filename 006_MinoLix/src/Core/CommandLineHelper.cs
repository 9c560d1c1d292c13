/*
 * Turns the process arguments into switch names and values, skipping index zero; Init clears
 * earlier results first.
 */
using System;
using System.Collections.Generic;

namespace MinoLix.Core
{
    /// <summary>
    /// Keeps the program's command line as switches ("-name value" or "-name").
    /// </summary>
    public class CommandLineHelper
    {
        private Dictionary<string, string> m_Args = new Dictionary<string, string>();

        public void Init()
        {
            m_Args.Clear();
            string[] args = Environment.GetCommandLineArgs();
            for (int i = 1; i < args.Length; ++i)
            {
                if (!args[i].StartsWith("-"))
                    continue;
                bool hasValue = i + 1 < args.Length && !args[i + 1].StartsWith("-");
                // A following non-switch token becomes the value: "-port 80" stores port as 80, a
                // bare "-log" stores log as empty.
                m_Args[args[i].TrimStart('-')] = hasValue ? args[++i] : string.Empty;
            }
        }
    }
}
