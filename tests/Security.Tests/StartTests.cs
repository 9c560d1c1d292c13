/*
 * Feeds typed command lines to Player.Program.Apply, which returns true while reading should go
 * on. Each command writes its effect to the given writer or the host: "frames 3" advances three
 * frames, "tree" lists scene objects, and "views" lists each BaseView with its object name.
 * "click" on a missing path writes an error line, and "quit" returns false and marks the host as
 * quit.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Security.Tests
{
    public class StartTests
    {
        [Fact]
        public void TypedLinesRunFramesAndQuitEndsTheStart()
        {
            EngineHost.Reset();
            var output = new StringWriter();
            new GameObject("Probe");

            Assert.True(Player.Program.Apply("frames 3", output));
            Assert.Equal(3, Time.frameCount);
            Assert.True(Player.Program.Apply("tree", output));
            Assert.Contains("Probe", output.ToString());
            var view = new GameObject("Canvas").AddComponent<MinoLix.UI.BaseView>();
            Assert.True(Player.Program.Apply("views", output));
            Assert.Contains("BaseView Canvas", output.ToString());
            Assert.True(Player.Program.Apply("click Missing/Path", output));
            Assert.Contains("click:", output.ToString());

            Assert.False(Player.Program.Apply("quit", output));
            Assert.True(EngineHost.HasQuit);
        }
    }
}
