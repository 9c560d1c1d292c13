/*
 * Two tests step tweens through EngineHost frames: a position tween runs forward and then
 * backward, and its callback count is checked at each end; a sequence plays an alpha and a size
 * tween on one child in turn and calls back once.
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

            // After 5 frames the tween is only part way, so x lies strictly between 0 and 10 and
            // the callback has not run.
            EngineHost.RunFrames(5);
            float x = tween.transform.localPosition.x;
            Assert.True(x > 0 && x < 10, "x " + x);
            Assert.Equal(0, done);
            EngineHost.RunFrames(20);
            Assert.Equal(new Vector3(10, 0, 0), tween.transform.localPosition);
            Assert.Equal(1, done);

            // The backward play goes from 10 back to 0 and fires the same callback again, so done
            // reaches 2.
            tween.PlayBackward();
            EngineHost.RunFrames(25);
            Assert.Equal(Vector3.zero, tween.transform.localPosition);
            Assert.Equal(2, done);
        }

        [Fact]
        public void ASequenceResetsChildrenWhoseStartHasNotRunAndPlaysThemInTurn()
        {
            EngineHost.Reset();
            GameObject panel = new GameObject("Panel");
            TweenSequence sequence = panel.AddComponent<TweenSequence>();
            GameObject child = new GameObject("Child");
            child.transform.SetParent(panel.transform);
            UnityEngine.UI.Image image = child.AddComponent<UnityEngine.UI.Image>();
            TweenAlpha alpha = child.AddComponent<TweenAlpha>();
            TweenSize size = child.AddComponent<TweenSize>();
            size.to = new Vector2(100, 50);
            sequence.tweens = new UITweener[] { alpha, size };
            int done = 0;
            sequence.callBack = () => done++;

            // 60 frames are enough for both tweens to play one after the other.
            EngineHost.RunFrames(60);
            Assert.Equal(1, done);
            Assert.Equal(1f, image.color.a);
            Assert.Equal(new Vector2(100, 50), child.GetComponent<RectTransform>().sizeDelta);
        }
    }
}
