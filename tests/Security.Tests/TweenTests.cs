/*
 * Runs a TweenPosition from (0,0,0) to (10,0,0) over host frames. After 5 frames it is partway
 * there, and after 25 it rests exactly at the end. PlayBackward returns it exactly to the start.
 * The callback runs once for each finished play, not once per frame, so the count goes 0, 1, 2.
 */
using UnityEngine;
using Xunit;

namespace Security.Tests
{
    public class TweenTests
    {
        [Fact]
        public void TweenRunsToEndOverFramesAndCallsBack()
        {
            EngineHost.Reset();
            TweenPosition tween = new GameObject("Panel").AddComponent<TweenPosition>();
            tween.from = new Vector3(0, 0, 0);
            tween.to = new Vector3(10, 0, 0);
            int done = 0;
            tween.callBack = () => done++;

            EngineHost.RunFrames(5);
            float x = tween.transform.localPosition.x;
            Assert.True(x > 0 && x < 10, "x " + x);
            Assert.Equal(0, done);
            EngineHost.RunFrames(20);
            Assert.Equal(new Vector3(10, 0, 0), tween.transform.localPosition);
            Assert.Equal(1, done);

            tween.PlayBackward();
            EngineHost.RunFrames(25);
            Assert.Equal(Vector3.zero, tween.transform.localPosition);
            Assert.Equal(2, done);
        }
    }
}
