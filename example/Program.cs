// Starts the game as Unity would: builds scene 0, then plays the commands read from standard input,
// one a line, printing after each what the screen would show.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

// Each step is given 0.02 s as its frame time, so "wait 1" runs 50 steps.
const float Frame = 0.02f;
const string Usage = "commands: tap X Y | wait S | cc | ccw | retry | menu | close-menu | music | sfx | quests | close-quests";

// Engine.Load calls this builder, and so does each scene load asked for during play, such as
// Retry's, so it must be set first.
SceneManager.sceneBuilder = Scene.Build;
Engine.Load(0);
// One step runs every component's Start before the positions and the first state are printed.
Engine.Step(Frame);
Console.WriteLine(string.Join("  ", Scene.round.lines.Select((line, i) => $"line{i} at {At(line.transform.position)}")));
Console.WriteLine(string.Join("  ", Scene.round.targets.Select((star, i) => $"star{i} at {At(star.transform.position)}")));
Console.WriteLine(Usage);
Show();

string input;
while ((input = Console.ReadLine()) != null)
{
    string[] words = input.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // Taken before any button runs, so the check below can tell whether a load replaced the round.
    LineNew round = Scene.round;
    // An unknown first word gives null and falls through to the tap and wait forms below.
    Action button = words.FirstOrDefault() switch
    {
        "cc" => round.CCClicked,
        "ccw" => round.CCWClicked,
        "retry" => round.Retry,
        "menu" => round.menuPanel.OpenPanel,
        "close-menu" => round.menuPanel.ClosePanel,
        "music" => round.menuPanel.MusicClicked,
        "sfx" => round.menuPanel.SFXClicked,
        "quests" => round.questPanel.OpenPanel,
        "close-quests" => round.questPanel.ClosePanel,
        _ => null,
    };
    // A button word followed by anything else, such as "cc 2", is rejected and prints the usage
    // line.
    if (button != null && words.Length == 1)
    {
        button();
        // A scene load asked for by the button runs at the end of this step and replaces
        // Scene.round.
        Engine.Step(Frame);
        if (Scene.round != round)
        {
            Engine.Step(Frame); // the new scene's first frame, where its Start runs
        }
    }
    else if (words.Length == 3 && words[0] == "tap" && Number(words[1], out float x) && Number(words[2], out float y))
    {
        Input.Press(new Vector2(x, y));
        Engine.Step(Frame);
    }
    else if (words.Length == 2 && words[0] == "wait" && Number(words[1], out float seconds))
    {
        // Math.Round rounds halves to even, so "wait 0.01" gives 0.5, which rounds to 0 and runs
        // no step; a negative time runs none either.
        for (int i = 0; i < Math.Round(seconds / Frame); i++)
        {
            Engine.Step(Frame);
        }
    }
    else
    {
        Console.WriteLine(Usage);
        // Skips Show, so a bad command prints only the usage line.
        continue;
    }
    Show();
}

// The invariant culture makes "0.5" parse the same under every system locale.
static bool Number(string word, out float value) => float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);

static string At(Vector2 p) => string.Format(CultureInfo.InvariantCulture, "({0:0.##}, {1:0.##})", p.x, p.y);

static void Show()
{
    LineNew round = Scene.round;
    Console.WriteLine($"timer: {round.timeText.text} | tutorial: {round.tutText.text}");
    Console.WriteLine("lines: " + string.Join(", ", round.lines.Select((line, i) => $"{i} " + Turning(line.GetComponent<LineRotation>()))));
    // The blue star shows as "cleared" once its sprite has been set to null.
    Console.WriteLine($"stars collected: {round.targets.Count(star => star.GetComponent<Targets>().isTouched)} of {round.targets.Length} | blue star: {round.blueStar.GetComponent<SpriteRenderer>().sprite?.name ?? "cleared"}");
    // A quest counts as completed when its label has the completeQuest colour; Scene builds
    // exactly nine labels.
    int[] completed = Enumerable.Range(0, 9).Where(i => round.questText[i].color.Equals(round.completeQuest)).ToArray();
    Console.WriteLine($"quests completed: {(completed.Length == 0 ? "none" : string.Join(" ", completed))}"
        + $" | quest-completed text: {(round.questCompletedObject.gameObject.activeSelf ? "shown" : "hidden")}");
    Console.WriteLine($"quest button: {round.questImage.sprite.name} | CC: {round.ccBut.sprite.name} | CCW: {round.ccwBut.sprite.name}");
    Console.WriteLine($"menu panel at {At(round.menuPanel.transform.localPosition)} | quest panel at {At(round.questPanel.transform.localPosition)}");
    // An unset "sfx" counts as 1, so sound effects show as on until they are turned off.
    Console.WriteLine($"music: {(Scene.musicPlayer.GetComponent<AudioSource>().mute ? "muted" : "playing")} | sfx: {(PlayerPrefs.GetInt("sfx", 1) == 1 ? "on" : "off")}");
    // Heard empties its list, so each report lists only the sounds played since the previous one,
    // with repeats grouped, as in "note3 x2".
    Console.WriteLine("sounds: " + string.Join(" ", Scene.Heard().GroupBy(clip => clip).Select(g => g.Count() == 1 ? g.Key : $"{g.Key} x{g.Count()}")));
}

// A true rotationAngle is shown as clockwise, which matches "cc" setting every line to true.
static string Turning(LineRotation line) => !line.rotating ? "at rest" : line.rotationAngle ? "clockwise" : "counter-clockwise";
