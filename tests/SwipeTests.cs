using Xunit;
using static Play;

/// <summary>Swipe control through the touch area.</summary>
public class SwipeTests
{
    const string SwipeRight = "swipe 400 800 500 800", SwipeLeft = "swipe 500 800 400 800", SwipeUp = "swipe 450 700 450 800";
    const string SwipeDown = "swipe 450 800 450 700", Tap = "swipe 450 800 450 800";

    [Fact]
    public void SwipesTurnAndTapsDropInEachOfTheFourBottoms()
    {
        var scene = Start("TitlePlayerPosX=3\nClearedStage=1\nControllMethod=1");
        Assert.EndsWith("shows game", scene.Do(GameStart));
        // Bottom 0: a horizontal swipe turns, a tap drops.
        Assert.Contains("player 9,14 bottom 0", scene.Do([.. Times(3, SwipeRight), Tap]));
        // Bottom 3: vertical swipes turn; a swipe to +x, up in its frame, turns away from the floor below.
        Assert.Contains("player 10,11 bottom 3", scene.Do(SwipeRight, SwipeDown, SwipeDown));
        Assert.Contains("player 10,11 bottom 0", scene.Do(SwipeRight));
        // Bottom 0 beside a wall on its left: an upward swipe turns onto it.
        Assert.Contains("player 10,11 bottom 3", scene.Do(SwipeUp));
        // Bottom 1: a swipe to -x, up in its frame, turns away from the floor below.
        Assert.Contains("player 14,11 bottom 1", scene.Do(Times(6, SwipeRight)));
        Assert.Contains("player 14,11 bottom 0", scene.Do(SwipeLeft));
        // Bottom 1: a vertical swipe turns; bottom 2: a horizontal one does.
        Assert.Contains("player 17,10 bottom 2", scene.Do([SwipeRight, SwipeUp, SwipeRight, SwipeRight, SwipeRight, SwipeDown]));
        Assert.Contains("player 15,10 bottom 2", scene.Do(SwipeLeft, SwipeLeft));
        // Bottom 2 beside a wall on its left: a downward swipe, up in its frame, turns onto it.
        Assert.Contains("player 15,10 bottom 3", scene.Do(SwipeDown));
    }

    [Fact]
    public void SwipesDoNothingInButtonControl()
    {
        var scene = Start();
        var status = scene.Do(GameStart);
        Assert.Equal(status, scene.Do(SwipeRight, SwipeUp, Tap));
    }
}
