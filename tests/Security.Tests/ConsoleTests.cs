/*
 * Drives the main scene's login screen with typed input lines, each followed by one frame, and
 * checks what console commands do. One test reads a private static angle through reflection to see
 * an argument converted to a float; the other checks the messages for unknown commands and wrong
 * argument counts, and that a closed console ignores Return.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The console, the topmost view of the main scene: BackQuote opens its command line, and
    /// Return runs the typed line through ConsoleHelper, as the start's typed lines give them.
    /// </summary>
    public sealed class ConsoleTests : IDisposable
    {
        /// <summary>
        /// Another test class reused as a fixture: these tests call its ToLogin, and its Dispose
        /// here.
        /// </summary>
        readonly MainSceneTests m_Scene = new MainSceneTests();

        public void Dispose()
        {
            m_Scene.Dispose();
        }

        // What the commands log, while the typed lines run.
        static List<string> Typed(params string[] lines)
        {
            var log = new List<string>();
            Application.LogCallback onLog = (text, stackTrace, type) => log.Add(text);
            Application.logMessageReceived += onLog;
            try
            {
                foreach (string line in lines)
                {
                    Assert.True(Player.Program.Apply(line, new StringWriter()));
                    // One frame after every line lets the engine handle that input before the
                    // next.
                    Assert.True(Player.Program.Apply("frames 1", new StringWriter()));
                }
            }
            finally
            {
                Application.logMessageReceived -= onLog;
            }
            return log;
        }

        static string[] CommandLine(string text)
        {
            // Types the text into the command line's input field, then presses Return to run it.
            return new[] { "type HUDCanvas(Clone)/m_CommandLine " + text, "key Return" };
        }

        [Fact]
        public void ATypedCommandLineRunsTheCommandWithItsArgumentsConverted()
        {
            m_Scene.ToLogin();
            FieldInfo angle = typeof(MinoLix.Game.States.ThreeDState).GetField("s_fRotateAngle", BindingFlags.NonPublic | BindingFlags.Static);
            Typed("key BackQuote");
            List<string> log = Typed(CommandLine("rspeed 22.5"));
            Assert.Equal(22.5f, (float)angle.GetValue(null));
            log.AddRange(Typed(CommandLine("Test hello")));
            Typed(CommandLine("rspeed 0"));
            // rspeed 0 is expected to leave the angle at 10, not 0.
            Assert.Equal(10f, (float)angle.GetValue(null));
            Assert.Contains(log, l => l.EndsWith("Test Command: hello"));
            // Running a line empties the input field.
            Assert.Equal("", EngineHost.Find("HUDCanvas(Clone)/m_CommandLine").GetComponent<UnityEngine.UI.InputField>().text);
        }

        [Fact]
        public void AnUnknownCommandOrAWrongArgumentCountIsRefused()
        {
            m_Scene.ToLogin();
            List<string> log = Typed("key BackQuote");
            log.AddRange(Typed(CommandLine("nothing 1")));
            // Test takes one argument, so two are refused.
            log.AddRange(Typed(CommandLine("Test hello world")));
            Assert.Contains(log, l => l.EndsWith("[Console.ExecuteCommand] command nothing is not found."));
            Assert.Contains(log, l => l.EndsWith("[Console.ExecuteCommand] arguments does not match."));
            Assert.DoesNotContain(log, l => l.Contains("Test Command"));
            // Closed again, the console leaves Return to the views below.
            log = Typed("key BackQuote");
            log.AddRange(Typed(CommandLine("Test hello")));
            Assert.DoesNotContain(log, l => l.Contains("Test Command"));
        }
    }
}
