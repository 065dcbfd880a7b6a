using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Random = UnityEngine.Random;

// The stand-in's engine state is static.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The game's jobs, played through the example's scene as the program joins it.</summary>
public class GameTests
{
    /// <summary>
    /// Matches the program's frame, so a number of seconds here means the same number of steps as
    /// "wait" there.
    /// </summary>
    const float Frame = 0.02f;

    /// <summary>
    /// A property rather than a stored field: a reload replaces Scene.round, so each use reads the
    /// round that is live now.
    /// </summary>
    static LineNew Round => Scene.round;

    public GameTests()
    {
        PlayerPrefs.DeleteAll();
        SceneManager.sceneBuilder = Scene.Build;
    }

    static void Begin(int seed = 1)
    {
        // Seeding before the load makes any Random call made while the round is built or started
        // repeat for a given seed.
        Random.InitState(seed);
        Engine.Load(0);
        // This first step runs Start on every component before the test acts.
        Engine.Step(Frame);
        // Drains what Start played, so later Heard checks see only the sounds the test caused.
        Scene.Heard();
    }

    static void Wait(float seconds)
    {
        // The step count is rounded from seconds over the frame length, so Wait(0.3f) runs 15
        // frames and Wait(30f) runs 1500.
        for (int i = 0; i < Math.Round(seconds / Frame); i++)
        {
            Engine.Step(Frame);
        }
    }

    /// <summary>Steps until the condition holds, at most ten seconds of frames.</summary>
    static void WaitFor(Func<bool> condition)
    {
        // 500 frames of 0.02 s is 10 s; if the condition still fails then, the assert below fails
        // the test instead of looping forever.
        for (int i = 0; i < 500 && !condition(); i++)
        {
            Engine.Step(Frame);
        }
        Assert.True(condition());
    }

    static void Tap(float x, float y)
    {
        Input.Press(new Vector2(x, y));
        // The press counts for this one step only, so a tap is exactly one frame with the mouse
        // button down.
        Engine.Step(Frame);
    }

    /// <summary>The Retry button, the reload at the end of that frame, and the new round's first frame.</summary>
    static void Retry()
    {
        Round.Retry();
        Engine.Step(Frame);
        Engine.Step(Frame);
    }

    static void TapLine(int index) => Tap(Scene.LineX(index), 0f);

    static LineRotation Line(int index) => Round.lines[index].GetComponent<LineRotation>();

    static bool Won() => Round.targets.All(star => star.GetComponent<Targets>().isTouched);

    static bool Saved(int quest) => PlayerPrefs.GetInt("quest" + quest, 0) == 1;

    /// <summary>
    /// Reads the notes source's played list directly, and Scene.Heard empties that list, so a Heard
    /// call in between would lose these notes.
    /// </summary>
    static List<string> Notes() => Line(0).sfxCollision.GetComponent<AudioSource>().played.Select(clip => clip.name).ToList();

    [Fact]
    public void RoundStartColoursLinesAndShowsSavedDirectionAndQuests()
    {
        // Saved choices set before Begin, so the round's start is expected to read them: every
        // line clockwise, the CC sprite active and quest 2 coloured complete.
        PlayerPrefs.SetInt("cc", 1);
        PlayerPrefs.SetInt("quest2", 1);
        Begin();
        foreach (GameObject line in Round.lines)
        {
            Assert.Contains(line.GetComponent<SpriteRenderer>().color, Round.colors);
            // Child order follows the order Scene parents the trails, trail0 then trail1.
            Assert.Equal(1, line.transform.GetChild(0).GetComponent<TrailRenderer>().sortingOrder);
            Assert.Equal(1, line.transform.GetChild(1).GetComponent<TrailRenderer>().sortingOrder);
            Assert.True(line.GetComponent<LineRotation>().rotationAngle);
        }
        Assert.Equal("Click on one of the lines to collect all the stars.", Round.tutText.text);
        Assert.False(Round.questCompletedObject.gameObject.activeSelf);
        Assert.Same(Round.ccActive, Round.ccBut.sprite);
        Assert.Same(Round.ccwNotActive, Round.ccwBut.sprite);
        Assert.Equal(Round.completeQuest, Round.questText[2].color);
        Assert.NotEqual(Round.completeQuest, Round.questText[3].color);
    }

    [Fact]
    public void ColourSchemesGiveManyTwoOrOneColours()
    {
        HashSet<int> schemes = new HashSet<int>();
        // Thirty seeds are expected to produce each of the 1, 2 and 4 colour counts at least once
        // and never 3.
        for (int seed = 0; seed < 30; seed++)
        {
            Begin(seed);
            schemes.Add(Round.lines.Select(line => line.GetComponent<SpriteRenderer>().color).Distinct().Count());
        }
        Assert.Equal(new[] { 1, 2, 4 }, schemes.OrderBy(n => n));
    }

    [Fact]
    public void TapOnLineTurnsItStartsTimerAndLocksTheRound()
    {
        Begin();
        TapLine(4);
        Assert.True(Line(4).rotating);
        Assert.False(Line(4).rotationAngle);
        // One long step instead of 26 frames keeps the sum exact: the text is expected to count
        // 0.52 after the tap frame, then 0.52 + 0.72 = 1.24.
        Engine.Step(0.52f);
        Assert.Equal("0.52s", Round.timeText.text);
        Engine.Step(0.72f);
        Assert.Equal("1.24s", Round.timeText.text);

        TapLine(9);
        Round.CCClicked();
        Assert.False(Line(9).rotating);
        Assert.False(Line(4).rotationAngle);
        Assert.Same(Round.ccNotActive, Round.ccBut.sprite);
        Assert.Equal(0, PlayerPrefs.GetInt("cc", 0));
    }

    [Fact]
    public void TapNearALineStartsTheNearestAndFarAwayNothing()
    {
        Begin();
        Tap(Scene.LineX(2), 3f);
        Assert.True(Line(2).rotating);
        Assert.Equal(1, Round.lines.Count(line => line.GetComponent<LineRotation>().rotating));
        // The near tap locks the round as a hit does.
        Tap(Scene.LineX(8), 3f);
        Round.CCClicked();
        Assert.False(Line(8).rotating);
        Assert.Equal(0, PlayerPrefs.GetInt("cc", 0));

        Begin();
        // Twenty units up is far from every line, so nothing turns and the timer text stays unset
        // (null).
        Tap(0f, 20f);
        Wait(0.2f);
        Assert.DoesNotContain(Round.lines, line => line.GetComponent<LineRotation>().rotating);
        Assert.Null(Round.timeText.text);
    }

    [Fact]
    public void NoTapCountsWhileAPanelIsOpen()
    {
        Begin();
        Round.menuPanel.OpenPanel();
        // 0.6 s is enough for a panel to finish sliding, as 0.52 s is in the panel tests.
        Wait(0.6f);
        TapLine(4);
        Assert.False(Line(4).rotating);

        Round.menuPanel.ClosePanel();
        Round.questPanel.OpenPanel();
        Wait(0.6f);
        TapLine(4);
        Assert.False(Line(4).rotating);
    }

    [Fact]
    public void TurningLineTurnsAtItsRateAndSetsRestingLinesGoingTheOtherWay()
    {
        Begin();
        TapLine(4);
        Engine.Step(Frame);
        // Angle after the tap frame and one more frame, compared to three decimal places.
        Assert.Equal(22.48f / 2, Round.lines[4].transform.eulerAngles.z, 3);
        WaitFor(() => Line(5).rotating);
        Assert.True(Line(5).rotationAngle);
        Assert.NotEmpty(Notes());
    }

    [Fact]
    public void NoNotesWithSfxOff()
    {
        PlayerPrefs.SetInt("sfx", 0);
        Begin();
        TapLine(4);
        // Waiting for the win lets the chain of hits run to the end, so no note could have played
        // in the whole round.
        WaitFor(Won);
        Assert.Empty(Notes());
    }

    [Fact]
    public void StarTouchedByALineIsCollectedAndFades()
    {
        Begin();
        GameObject star = Round.targets[0];
        TapLine(0);
        WaitFor(() => star.GetComponent<Targets>().isTouched);
        Assert.Contains("star", Scene.Heard());
        Assert.Null(star.GetComponent<BoxCollider2D>());
        Wait(0.3f);
        // After 0.3 s the star is expected to be growing and more than half faded but still drawn;
        // after 1.1 s its sprite is cleared.
        Assert.True(star.transform.localScale.x > 1.2f);
        Assert.True(star.GetComponent<SpriteRenderer>().color.a < 0.5f);
        Assert.NotNull(star.GetComponent<SpriteRenderer>().sprite);
        Wait(0.8f);
        Assert.Null(star.GetComponent<SpriteRenderer>().sprite);
    }

    [Fact]
    public void WinStopsTimerPulsesRetryAndUnlocksQuests()
    {
        Begin();
        Round.CCClicked();
        TapLine(4);
        WaitFor(Won);
        string time = Round.timeText.text;
        // The quest-completed text is checked one frame after the win, while it is still fading in
        // (alpha below 1).
        Engine.Step(Frame);
        Assert.True(Round.questCompletedObject.gameObject.activeSelf);
        Assert.True(Round.questCompletedObject.color.a < 1f);
        Wait(0.2f);
        Assert.Equal(time, Round.timeText.text);
        Assert.NotEqual(1f, Round.RetryObject.transform.localScale.x);
        Assert.True(Saved(0) && Saved(5));
        Assert.Equal(Round.completeQuest, Round.questText[5].color);
        Assert.Same(Round.questSpriteHighlight, Round.questImage.sprite);
        Assert.Contains("target", Scene.Heard());
        Assert.False(Saved(6));
        Wait(30f);
        Assert.True(Saved(6));
    }

    [Theory]
    [InlineData(5, false, new[] { 3 })]
    [InlineData(0, false, new[] { 1 })]
    [InlineData(6, true, new[] { 2 })]
    [InlineData(7, true, new[] { 4 })]
    [InlineData(1, true, new int[0])]
    public void WinUnlocksTheQuestsOfTheFirstLineAndDirection(int line, bool clockwise, int[] quests)
    {
        Begin();
        if (clockwise)
        {
            Round.CCClicked();
        }
        TapLine(line);
        WaitFor(Won);
        // Checks quests 0 to 5 only, listing in each row the ones expected for that first line and
        // direction; (1, clockwise) unlocks none of them.
        Assert.Equal(quests, Enumerable.Range(0, 6).Where(Saved));
    }

    [Fact]
    public void RetrySavesTheCountAndBuildsTheNextRound()
    {
        Begin();
        LineNew first = Round;
        Retry();
        // The first Retry saves a count of 1, and the tutorial text of the new round is expected
        // to follow that count.
        Assert.Equal(1, PlayerPrefs.GetInt("retryCount", 0));
        Assert.Contains("click", Scene.Heard());
        Assert.NotSame(first, Round);
        Assert.Equal("To win this game retry to accomplish all quests.", Round.tutText.text);
        Wait(0.3f);
        // The quest button is expected to be enlarged 0.3 s into the new round.
        Assert.True(Round.QuestObject.transform.localScale.x > 1f);

        Retry();
        Assert.Equal("You can switch between clockwise and counter clockwise mode.", Round.tutText.text);
    }

    [Fact]
    public void DirectionButtonsSaveSwapSpritesAndCarryIntoTheNextRound()
    {
        Begin();
        Round.CCClicked();
        Assert.Equal(1, PlayerPrefs.GetInt("cc", 0));
        Assert.Same(Round.ccActive, Round.ccBut.sprite);
        Assert.Same(Round.ccwNotActive, Round.ccwBut.sprite);
        Assert.All(Round.lines, line => Assert.True(line.GetComponent<LineRotation>().rotationAngle));
        // Only the button's click was played since Begin drained the start sounds.
        Assert.Equal(new[] { "click" }, Scene.Heard());

        Retry();
        Assert.All(Round.lines, line => Assert.True(line.GetComponent<LineRotation>().rotationAngle));
        Round.CCWClicked();
        Assert.Equal(0, PlayerPrefs.GetInt("cc", 1));
        Assert.Same(Round.ccNotActive, Round.ccBut.sprite);
        Assert.Same(Round.ccwActive, Round.ccwBut.sprite);
        Assert.All(Round.lines, line => Assert.False(line.GetComponent<LineRotation>().rotationAngle));
    }

    [Fact]
    public void MenuSlidesAndTogglesMusicAndSfx()
    {
        Begin();
        MenuPanel menu = Round.menuPanel;
        menu.OpenPanel();
        Wait(0.26f);
        // After 13 frames the panel is expected about halfway along its slide from -1000 to 0,
        // checked to one decimal place; after 26 frames it is fully open.
        Assert.Equal(-480f, menu.transform.localPosition.x, 1);
        Wait(0.26f);
        Assert.True(menu.isOpen);
        Assert.Equal(0f, menu.transform.localPosition.x);
        menu.ClosePanel();
        Wait(0.52f);
        Assert.False(menu.isOpen);
        Assert.Equal(-1000f, menu.transform.localPosition.x);

        AudioSource music = Scene.musicPlayer.GetComponent<AudioSource>();
        menu.MusicClicked();
        // The mute is checked one frame after the click, giving the music player an Update to read
        // the setting.
        Engine.Step(Frame);
        Assert.Equal(0, PlayerPrefs.GetInt("music", 1));
        Assert.Same(menu.musicOff, menu.music.GetComponent<Image>().sprite);
        Assert.True(music.mute);
        menu.MusicClicked();
        Engine.Step(Frame);
        Assert.Same(menu.musicOn, menu.music.GetComponent<Image>().sprite);
        Assert.False(music.mute);

        Scene.Heard();
        menu.SFXClicked();
        Assert.Equal(0, PlayerPrefs.GetInt("sfx", 1));
        Assert.Same(menu.sfxOff, menu.sfx.GetComponent<Image>().sprite);
        // With sfx off neither the direction click nor opening the menu may play; turning sfx back
        // on plays its own click.
        Round.CCClicked();
        menu.OpenPanel();
        Assert.Empty(Scene.Heard());
        menu.SFXClicked();
        Assert.Same(menu.sfxOn, menu.sfx.GetComponent<Image>().sprite);
        Assert.Equal(new[] { "click" }, Scene.Heard());
    }

    [Fact]
    public void QuestPanelSlidesAndClosingPutsTheNormalSpriteBack()
    {
        Begin();
        QuestPanel panel = Round.questPanel;
        // The highlight is set by hand so the check shows ClosePanel restores the normal sprite at
        // once, before the slide ends.
        Round.questImage.sprite = Round.questSpriteHighlight;
        panel.OpenPanel();
        Wait(0.52f);
        Assert.True(panel.isOpen);
        Assert.Equal(0f, panel.transform.localPosition.y);
        panel.ClosePanel();
        Assert.Same(panel.questSpriteNormal, Round.questImage.sprite);
        Wait(0.52f);
        Assert.False(panel.isOpen);
        Assert.Equal(1000f, panel.transform.localPosition.y);
    }

    [Fact]
    public void AllQuestsWonSavesQuest8AndTheNextRoundStillStarts()
    {
        foreach (int quest in new[] { 0, 1, 2, 3, 4, 6, 7 })
        {
            PlayerPrefs.SetInt("quest" + quest, 1);
        }
        Begin();
        Assert.False(Saved(8));
        Round.CCClicked();
        TapLine(4);
        WaitFor(Won);
        Assert.True(Saved(5) && Saved(8));
        Assert.True(Round.questCompletedObject.gameObject.activeSelf);

        Retry();
        Wait(0.2f);
        Assert.Equal("To win this game retry to accomplish all quests.", Round.tutText.text);
        // The next round is expected to start normally, with all nine quest labels coloured
        // complete.
        Assert.All(Round.questText, text => Assert.Equal(Round.completeQuest, text.color));
    }

    [Fact]
    public void GoldStarRoundWonSavesQuest7()
    {
        Begin();
        // Retries up to 100 times until a round shows the gold star; seed 1 makes the count the
        // same on every run.
        for (int i = 0; i < 100 && Round.blueStar.GetComponent<SpriteRenderer>().sprite != Round.goldStarSprite; i++)
        {
            Retry();
        }
        Assert.Same(Round.goldStarSprite, Round.blueStar.GetComponent<SpriteRenderer>().sprite);
        TapLine(1);
        WaitFor(Won);
        Assert.True(Saved(7));
    }

    [Fact]
    public void NotesPlayInOrderFromARandomStartAndWrap()
    {
        HashSet<string> firstNotes = new HashSet<string>();
        for (int seed = 0; seed < 5; seed++)
        {
            Begin(seed);
            TapLine(4);
            Wait(0.5f);
            // Substring(4) strips "note" from the clip names, leaving 1 to 9.
            List<int> notes = Notes().Select(name => int.Parse(name.Substring(4))).ToList();
            // More than nine notes in a cycle of nine must include the wrap from 9 back to 1.
            Assert.True(notes.Count > 9);
            for (int i = 1; i < notes.Count; i++)
            {
                // Each note must follow the one before it cyclically: 3 is followed by 4, and 9 by
                // 9 % 9 + 1 = 1.
                Assert.Equal(notes[i - 1] % 9 + 1, notes[i]);
            }
            firstNotes.Add(Notes()[0]);
        }
        // At least two of the five seeds must start on different notes.
        Assert.True(firstNotes.Count > 1);
    }
}
