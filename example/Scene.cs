// Does Unity's part for the scripts in src/: builds in code what scene 0 would hold, with every
// public field wired and blank placeholder art (named Sprites and AudioClips, no files).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>
    /// Lines stand 1.8 apart; each line's box is 4 tall, reaching y 2, so stars at y 1.5 sit within
    /// the reach of a turning line.
    /// </summary>
    const float LineGap = 1.8f, StarHeight = 1.5f;
    /// <summary>The stars stand halfway between these lines and the next.</summary>
    static readonly int[] StarsAfterLine = { 0, 3, 5, 8 };

    /// <summary>
    /// Replaced on every Build, so holders of the old round see a scene that is no longer live.
    /// </summary>
    public static LineNew round;
    public static MusicPlayer musicPlayer;
    /// <summary>
    /// Every AudioSource made by Sound, kept so Collect can drain what each played.
    /// </summary>
    static readonly List<AudioSource> sources = new List<AudioSource>();
    static readonly List<string> heard = new List<string>();

    /// <summary>
    /// Centres ten lines on 0: index 0 gives -8.1 and index 9 gives 8.1.
    /// </summary>
    public static float LineX(int index) => (index - 4.5f) * LineGap;

    public static void Build(int sceneBuildIndex)
    {
        // Collect runs before the list is cleared, so sounds played in the old scene still reach
        // Heard.
        Collect();
        sources.Clear();

        GameObject notes = Make("CollisionNotes", 0f, -5f);
        CollisionNotes collisionNotes = notes.AddComponent<CollisionNotes>();
        // This source gets no clip of its own; the nine note clips are set on the component below,
        // and the tests read this source's played list.
        Sound(notes, null);
        for (int i = 1; i <= 9; i++)
        {
            // The fields are found by name, so CollisionNotes must have public fields note1 to
            // note9.
            typeof(CollisionNotes).GetField("note" + i).SetValue(collisionNotes, new AudioClip { name = "note" + i });
        }

        GameObject[] lines = new GameObject[10];
        for (int i = 0; i < lines.Length; i++)
        {
            lines[i] = Make("line" + i, LineX(i), 0f);
            lines[i].AddComponent<SpriteRenderer>().sprite = Art("line");
            lines[i].AddComponent<Rigidbody2D>().mass = 2f;
            lines[i].AddComponent<BoxCollider2D>().size = new Vector2(0.2f, 4f);
            // All ten lines share this one notes object.
            lines[i].AddComponent<LineRotation>().sfxCollision = notes;
            for (int t = 0; t < 2; t++)
            {
                // Parented in order, so GetChild(0) is trail0 and GetChild(1) is trail1.
                Make("trail" + t, 0f, 0f).AddComponent<TrailRenderer>().transform.SetParent(lines[i].transform);
            }
        }

        GameObject starSound = Make("sfxStar", 0f, -5f);
        Sound(starSound, "star");
        GameObject[] stars = StarsAfterLine.Select(i => Make("star" + i, LineX(i) + LineGap / 2, StarHeight)).ToArray();
        foreach (GameObject star in stars)
        {
            // The first star gets the blue art and becomes round.blueStar below.
            star.AddComponent<SpriteRenderer>().sprite = Art(star == stars[0] ? "blueStar" : "star");
            BoxCollider2D box = star.AddComponent<BoxCollider2D>();
            box.size = new Vector2(0.5f, 0.5f);
            // A trigger box: a line touching a star sends OnTriggerEnter2D rather than a
            // collision, and two stars never message each other.
            box.isTrigger = true;
            star.AddComponent<Targets>().sfxStar = starSound;
        }

        round = Make("LineNew", 0f, 0f).AddComponent<LineNew>();
        round.lines = lines;
        round.targets = stars;
        round.blueStar = stars[0];
        round.goldStarSprite = Art("goldStar");
        // Four colours; the tests expect a round's lines to use one, two or all four of them.
        round.colors = new[] { new Color(1f, 0.3f, 0.3f, 1f), new Color(0.3f, 1f, 0.3f, 1f), new Color(0.3f, 0.5f, 1f, 1f), new Color(1f, 0.9f, 0.2f, 1f) };
        round.timeText = Label("time");
        round.tutText = Label("tutorial");
        round.questCompletedObject = Label("questCompleted");
        round.questCompletedObject.text = "Quest completed!";
        // Nine quest labels, the count the program's report relies on.
        round.questText = Enumerable.Range(0, 9).Select(i => Label("quest" + i)).ToArray();
        round.completeQuest = new Color(0.2f, 0.9f, 0.2f, 1f);
        round.ccActive = Art("ccActive");
        round.ccNotActive = Art("ccNotActive");
        round.ccwActive = Art("ccwActive");
        round.ccwNotActive = Art("ccwNotActive");
        round.ccBut = Make("CC", 0f, 0f).AddComponent<Image>();
        round.ccwBut = Make("CCW", 0f, 0f).AddComponent<Image>();
        round.questSpriteHighlight = Art("questHighlight");
        round.questImage = Make("QuestButton", 0f, 0f).AddComponent<Image>();
        round.RetryObject = Make("Retry", 0f, 0f);
        round.RetryObject.AddComponent<RectTransform>();
        round.QuestObject = round.questImage.gameObject;
        round.QuestObject.AddComponent<RectTransform>();
        // Both sources sit on the LineNew object, and the same click source is shared with both
        // panels.
        round.sfxTarget = Sound(round.gameObject, "target");
        round.sfxClick = Sound(round.gameObject, "click");

        GameObject questPanel = Make("QuestPanel", 0f, 0f);
        // The quest panel rests at y 1000 and the menu at x -1000; the tests expect each to slide
        // to 0 when opened and back when closed.
        questPanel.AddComponent<RectTransform>().localPosition = new Vector3(0f, 1000f, 0f);
        round.questPanel = questPanel.AddComponent<QuestPanel>();
        round.questPanel.questImage = round.questImage;
        // One Sprite serves both as the panel's normal sprite and as the quest button's starting
        // sprite.
        round.questPanel.questSpriteNormal = round.questImage.sprite = Art("questNormal");
        round.questPanel.sfxClick = round.sfxClick;

        GameObject menuPanel = Make("MenuPanel", 0f, 0f);
        menuPanel.AddComponent<RectTransform>().localPosition = new Vector3(-1000f, 0f, 0f);
        MenuPanel menu = round.menuPanel = menuPanel.AddComponent<MenuPanel>();
        menu.musicOn = Art("musicOn");
        menu.musicOff = Art("musicOff");
        menu.sfxOn = Art("sfxOn");
        menu.sfxOff = Art("sfxOff");
        menu.music = Make("Music", 0f, 0f).AddComponent<Button>();
        menu.music.gameObject.AddComponent<Image>().sprite = menu.musicOn;
        menu.sfx = Make("SFX", 0f, 0f).AddComponent<Button>();
        menu.sfx.gameObject.AddComponent<Image>().sprite = menu.sfxOn;
        menu.sfxClick = round.sfxClick;

        GameObject music = Make("MusicPlayer", 0f, 0f);
        Sound(music, "music");
        musicPlayer = music.AddComponent<MusicPlayer>();
    }

    /// <summary>The names of the clips played since the last call, the scene before a reload included.</summary>
    public static List<string> Heard()
    {
        // Collecting first takes in plays made since the last Build or Heard.
        Collect();
        List<string> names = heard.ToList();
        heard.Clear();
        return names;
    }

    static void Collect()
    {
        heard.AddRange(sources.SelectMany(s => s.played).Select(clip => clip.name));
        // Emptying the played lists keeps a sound from being reported twice.
        sources.ForEach(s => s.played.Clear());
    }

    static GameObject Make(string name, float x, float y)
    {
        GameObject gameObject = new GameObject(name);
        gameObject.transform.position = new Vector3(x, y, 0f);
        return gameObject;
    }

    /// <summary>
    /// A name and no image; the tests compare sprites by reference, not by name.
    /// </summary>
    static Sprite Art(string name) => new Sprite { name = name };

    static Text Label(string name)
    {
        // The text stays null until a script sets it; the tests expect the timer text to be null
        // before any tap.
        Text text = Make(name, 0f, 0f).AddComponent<Text>();
        text.color = new Color(1f, 1f, 1f, 1f);
        text.fontSize = 20;
        return text;
    }

    static AudioSource Sound(GameObject gameObject, string clip)
    {
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.clip = clip == null ? null : new AudioClip { name = clip };
        sources.Add(source);
        return source;
    }
}
