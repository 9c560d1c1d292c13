/*
 * Covers small core types: the undo/redo ActionManager, the multi and single observer lists,
 * DataVariant's conversions, Segment2D geometry, and PathHelper's paths and directories. The
 * action test traces a whole history through the log its Edit actions keep; the others check
 * values worked out by hand.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MinoLix;
using MinoLix.Core.IO;
using MinoLix.HSAction;
using UnityEngine;
using Xunit;

namespace Security.Tests
{
    public class CoreTests
    {
        /// <summary>
        /// Its value keys the ActionManager this test uses.
        /// </summary>
        enum Lane
        {
            Test
        }

        class Edit : ActionBase
        {
            public static readonly List<string> Log = new List<string>();
            string m_Name;

            public override void OnInstantiate(object obj, params object[] args) => m_Name = (string)obj;
            /// <summary>
            /// Names starting with ! make Execute fail, which the manager turns into a discard.
            /// </summary>
            public override bool Execute() => !m_Name.StartsWith("!");
            public override void Undo() => Log.Add("undo " + m_Name);
            public override void Redo() => Log.Add("redo " + m_Name);
            public override void OnEnd() => Log.Add("end " + m_Name);
            public override void OnDiscard() => Log.Add("discard " + m_Name);
            public override void OnClear() => Log.Add("clear " + m_Name);
        }

        class Watcher : IObserver
        {
            public readonly List<int> Seen = new List<int>();
            public Action Also;

            public void OnNotify(object sender, ObservedEvent e)
            {
                Seen.Add(((ValueChangedEvent<int>)e).value);
                // Runs after the value is recorded; the test uses it to add an observer in the
                // middle of Notify.
                Also?.Invoke();
            }
        }

        class One : SingleObserved
        {
        }

        [Fact]
        public void ActionManagerUndoesAndRedoesInOrder()
        {
            using (var log = new LogCapture())
            {
                ActionManager manager = ActionManager.Get(Lane.Test);
                manager.Clear();
                // The action log is static, so it is emptied before the trace.
                Edit.Log.Clear();
                manager.Begin<Edit>("a");
                // End(false) and End() keep an action (end); End(true) and a failed Execute drop
                // it (discard), so only a and b reach the undo stack.
                manager.End(false);
                manager.Begin<Edit>("b");
                manager.End();
                manager.Begin<Edit>("!c");
                manager.End();
                manager.Begin<Edit>("d");
                manager.End(true);
                Assert.Equal(2, manager.UndoCount);
                // Undo takes b then a, Redo brings a back and leaves b as the one redo; the new
                // action e then clears b, and Clear drops e and a, newest first.
                manager.Undo();
                manager.Undo();
                manager.Redo();
                Assert.Equal(1, manager.RedoCount);
                manager.Begin<Edit>("e");
                manager.End();
                Assert.Equal(0, manager.RedoCount);
                manager.Clear();
                Assert.Equal(new[] { "end a", "end b", "discard !c", "discard d", "undo b", "undo a", "redo a", "clear b", "end e", "clear e", "clear a" }, Edit.Log);

                int calls = 0;
                manager.Undo(() => calls++);
                manager.End(() => calls++);
                // On the emptied manager only one of the two callbacks runs, and Stack empty is
                // logged.
                Assert.Equal(1, calls);
                Assert.Contains("Stack empty", log.Text);
            }
        }

        [Fact]
        public void ObserversAreNotifiedOnceInOrder()
        {
            var multi = new MultiObserved();
            Watcher a = new Watcher(), b = new Watcher(), late = new Watcher();
            a.Also = () => multi.AddObserver(late);
            multi.AddObserver(a);
            multi.AddObserver(a);
            multi.AddObserver(null);
            multi.AddObserver(b);
            // The duplicate a and the null are not added, so a sees 1 once; late, added by a
            // during this Notify, still gets 1.
            multi.Notify(new ValueChangedEvent<int>(1));
            multi.RemoveObserver(a);
            multi.Notify(new ValueChangedEvent<int>(2));
            Assert.Equal(new[] { 1 }, a.Seen);
            Assert.Equal(new[] { 1, 2 }, b.Seen);
            Assert.Equal(new[] { 1, 2 }, late.Seen);

            var single = new One();
            single.AddObserver(a);
            single.AddObserver(b);
            // b sees 3, yet after RemoveObserver(a) it does not see 4.
            single.Notify(new ValueChangedEvent<int>(3));
            single.RemoveObserver(a);
            single.Notify(new ValueChangedEvent<int>(4));
            Assert.Equal(new[] { 1, 2, 3 }, b.Seen);
        }

        [Fact]
        public void DataVariantConvertsOnlyToItsOwnType()
        {
            int i = new DataVariant(5);
            string s = new DataVariant("x");
            byte[] bytes = new DataVariant(new byte[] { 1 });
            Assert.Equal(5, i);
            Assert.Equal("x", s);
            Assert.Single(bytes);
            // A variant converts only to the exact type it holds: short to int and float to double
            // both throw.
            Assert.Throws<Exception>(() => { int wide = new DataVariant((short)5); });
            Assert.Throws<Exception>(() => { double d = new DataVariant(1f); });
            // Byte contents give an empty string; a default variant is empty, but one holding a
            // null string is not.
            Assert.Equal("", new DataVariant(new byte[] { 1 }).ToString());
            Assert.True(new DataVariant().IsEmpty());
            Assert.False(new DataVariant((string)null).IsEmpty());
        }

        [Fact]
        public void SegmentBoundsNormalAndTolerance()
        {
            var seg = new Segment2D(new Vector2(5, 1), new Vector2(2, 5));
            Rect bound = seg.GetBound();
            Assert.Equal(new Vector2(2, 1), bound.min);
            Assert.Equal(new Vector2(5, 5), bound.max);
            // (2,5) - (5,1) = (-3,4), length 5, gives the direction (-0.6,0.8); the normal is it
            // turned to (-y, x) = (-0.8,-0.6), and zero for a point segment.
            Assert.True(seg.Direction() == new Vector2(-0.6f, 0.8f));
            Assert.True(seg.GetNormal() == new Vector2(-0.8f, -0.6f));
            Assert.Equal(Vector2.zero, new Segment2D(Vector2.one, Vector2.one).GetNormal());
            // 0.0005 off counts as equal, 0.01 does not, and a reversed segment is a different
            // one.
            Assert.True(seg.EqualsWithTolerance(new Segment2D(new Vector2(5.0005f, 1), new Vector2(2, 5))));
            Assert.False(seg.EqualsWithTolerance(new Segment2D(new Vector2(5.01f, 1), new Vector2(2, 5))));
            Assert.False(seg.EqualsWithTolerance(new Segment2D(seg.End, seg.Start)));
        }

        [Fact]
        public void PathHelperBuildsAndRemovesPaths()
        {
            // Backslashes become forward slashes.
            Assert.Equal("a/b/c.xml", PathHelper.Combine("a\\b", "c.xml"));
            Assert.EndsWith("/", PathHelper.baseAssetURI);
            Assert.Equal(PathHelper.baseAssetURI + "Config/a.xml", PathHelper.GetStreamAssetPath("Config/a.xml"));
            Assert.Equal(PathHelper.baseAssetURI, PathHelper.GetStreamAssetPath(null));
            Assert.Equal(PathHelper.writablePath + "Test/t.ini", PathHelper.GetWritablePath("Test/t.ini"));
            Assert.False(PathHelper.IsValidFilename("a/b.txt"));

            string root = Path.Combine(Path.GetTempPath(), "pathtest-" + Guid.NewGuid().ToString("N"));
            using (var log = new LogCapture())
            {
                Assert.True(PathHelper.CreateDirectory(root + "/x/y"));
                // A path with a NUL character is refused with false.
                Assert.False(PathHelper.CreateDirectory("a\0b"));
                // A non-recursive delete of a folder that still holds x/y fails, is logged and
                // leaves it; the recursive one removes it.
                PathHelper.DeleteDirectory(root, false);
                Assert.True(PathHelper.Exists(root + "/x/y"));
                Assert.Contains("[DeleteDirectory]", log.Text);
                PathHelper.DeleteDirectory(root, true);
                Assert.False(PathHelper.Exists(root));
            }
        }
    }
}
