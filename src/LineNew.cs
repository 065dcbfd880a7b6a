/*
 * Runs one round of a puzzle: tapping a line sets it spinning, spinning lines knock others into
 * motion, and the round is won once every target has been touched. Start colours the lines, may
 * make the round gold, and restores the saved direction, quest and retry state from PlayerPrefs
 * before picking a tutorial message. Update then drives the timer, turns the first tap into the
 * only start of the round, checks for a win each frame and plays the pulse and fade animations. On
 * a win, the tapped line and direction decide which quests are done, and QuestCompleted saves each
 * quest and rechecks the final one through UpdateQuests.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LineNew : MonoBehaviour {
    public GameObject[] lines;
    public GameObject[] targets;
    public Color[] colors;
    public Text timeText;

    public Sprite ccActive, ccNotActive, ccwActive, ccwNotActive;
    public Image ccBut, ccwBut;
    public Text[] questText;
    public Color completeQuest;
    public Text tutText;

    public Image questImage;
    public Sprite questSpriteHighlight;

    public GameObject RetryObject, QuestObject;
    public QuestPanel questPanel;
    public MenuPanel menuPanel;

    public Text questCompletedObject;

    /// <summary>
    /// Mirrors the persisted "retryCount" pref; it is read in Start and written back in Retry.
    /// </summary>
    int retryCount = 0;
    float time = 0;
    bool timeCounting = false;
    bool clickedBefore = false;
    int cc = 0; //cc = 1 || ccw = 0
    /// <summary>
    /// Index into lines of the line that was started; it stays 0 if the raycast hit an object that
    /// is not in lines.
    /// </summary>
    int clickedLine = 0;

    /// <summary>
    /// Seconds since the win, used to grant quest 6 after 30 s.
    /// </summary>
    float animTime = 0f;
    bool animTiming = false;
    bool retryAnim = false;
    float retryAnimTime = 0;

    bool questAnim = false;
    float questAnimTime = 0f;
    bool questAnimText = false;
    int questAnimTimeText = 0;

    public AudioSource sfxTarget, sfxClick;

    /// <summary>
    /// Alpha given to every trail's start colour, whatever colour mode is chosen.
    /// </summary>
    float trailAlpha = 0.1f;
    /// <summary>
    /// Nine flags, one for each pref from "quest0" to "quest8", refreshed by UpdateQuests.
    /// </summary>
    bool[] questsCompleted = new bool[9];

    public GameObject blueStar;
    public Sprite goldStarSprite;
    bool isGold = false;
	// Use this for initialization
	void Start () {
        questCompletedObject.gameObject.SetActive(false);

        LineColors();
        // One round in ten is a gold-star round.
        if (Random.Range(0, 10) == 0)
        {
            EnableGold();
        }

        // A direction chosen in an earlier round carries over; 1 makes UpdateCC set rotationAngle
        // true on every line.
        cc = PlayerPrefs.GetInt("cc", 0);
        UpdateCC(cc);
        UpdateQuests();

        // Must be read before CheckForTutorials, which picks its message by this count.
        retryCount = PlayerPrefs.GetInt("retryCount", 0);

        CheckForTutorials();
    }
	
	// Update is called once per frame
	void Update () {
		if(timeCounting)
        {
            time += Time.deltaTime;
            if (time < 1)
            {
                // The "#.##" format drops the leading zero, so 0.5 s would show as ".5"; the
                // prefix makes it "0.5s".
                timeText.text = "0" + ((decimal)time).ToString("#.##") + "s";
            }
            else
            {
                // From 1 s on, the integer part supplies the leading digit; for example 12.3456
                // shows as "12.35s".
                timeText.text = ((decimal)time).ToString("#.##") + "s";
            }
        }

        //Player touching
        if(Input.GetMouseButtonDown(0) && !clickedBefore && !questPanel.isOpen && !menuPanel.isOpen)
        {
            // Only the first tap of a round counts. Taps are also ignored while either panel is
            // open or still sliding shut, because isOpen stays true until a close finishes.
            Vector2 touchPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // A zero-length ray returns the collider under the point, if there is one; that object
            // must carry LineRotation.
            RaycastHit2D hit = Physics2D.Raycast(touchPos, Vector2.zero);

            if (hit)
            {
                timeCounting = true;
                hit.collider.gameObject.GetComponent<LineRotation>().StartRotation();
                
                // Finds which entry of lines was hit; if none matches, clickedLine keeps its
                // previous value.
                for (int i = 0; i < lines.Length; i++)
                {
                    if (lines[i] == hit.collider.gameObject)
                    {
                        clickedLine = i;
                    }
                }
                // Set on the first hit or near tap, so later taps and direction changes are locked
                // for the rest of the round.
                clickedBefore = true;
            }
            else if(touchPos.x > -30f && touchPos.x < 30f && touchPos.y > -40f && touchPos.y < 30f)
            {
                // A miss inside the box x in (-30, 30), y in (-40, 30) falls back to the nearest
                // line centre within 4 units. A miss outside that box, or with no line that close,
                // leaves the round unstarted, so another tap is still allowed.
                int nearLine = CalculateNearLine(touchPos);
                if(nearLine > -1)
                {
                    timeCounting = true;
                    lines[nearLine].GetComponent<LineRotation>().StartRotation();
                    clickedLine = nearLine;
                    clickedBefore = true;
                }
            }
        }

        //Win condition
        bool isWin = true;
        // With an empty targets array the round counts as won on the first frame. Once every
        // target reports isTouched the check stays true, so Win runs again on every later frame,
        // and the saved quest flags stop any quest from firing twice.
        for (int i = 0; i < targets.Length; i++)
        {
            if (!targets[i].GetComponent<Targets>().isTouched)
            {
                isWin = false;
            }
        }

        if(isWin)
        {
            timeCounting = false;
            retryAnim = true;
            animTiming = true;
            Win();
        }

        if(animTiming)
        {
            animTime += Time.deltaTime;
            // After 30 s quest 6 is requested on every frame, but only the first request changes
            // anything.
            if(animTime >= 30f)
            {
                QuestCompleted(6);
            }
        }

        if(retryAnim)
        {
            retryAnimTime += Time.deltaTime;
            // (int)(t * 2) changes parity every half second, so the button grows for 0.5 s and
            // then shrinks for 0.5 s. At deltaTime/3 each half changes the scale by about 1/6, for
            // example from 1 to 1.17 and back.
            if ((int)(retryAnimTime * 2) % 2 == 0)
            {
                RetryObject.GetComponent<RectTransform>().localScale = new Vector3(RetryObject.GetComponent<RectTransform>().localScale.x + Time.deltaTime / 3, RetryObject.GetComponent<RectTransform>().localScale.y + Time.deltaTime / 3, 1f);
            }
            else
            {
                RetryObject.GetComponent<RectTransform>().localScale = new Vector3(RetryObject.GetComponent<RectTransform>().localScale.x - Time.deltaTime / 3, RetryObject.GetComponent<RectTransform>().localScale.y - Time.deltaTime / 3, 1f);
            }
        }

        if(questAnim)
        {
            questAnimTime += Time.deltaTime;
            if ((int)(questAnimTime * 2) % 2 == 0)
            {
                QuestObject.GetComponent<RectTransform>().localScale = new Vector3(QuestObject.GetComponent<RectTransform>().localScale.x + Time.deltaTime / 3, QuestObject.GetComponent<RectTransform>().localScale.y + Time.deltaTime / 3, 1f);
            }
            else
            {
                QuestObject.GetComponent<RectTransform>().localScale = new Vector3(QuestObject.GetComponent<RectTransform>().localScale.x - Time.deltaTime / 3, QuestObject.GetComponent<RectTransform>().localScale.y - Time.deltaTime / 3, 1f);
            }
            // Rotation changes direction every third of a second at 10 degrees per second, about
            // 3.3 degrees each way, out of step with the half-second scale pulse.
            if ((int)(questAnimTime * 3) % 2 == 0)
            {
                QuestObject.GetComponent<RectTransform>().Rotate(new Vector3(0f, 0f, Time.deltaTime * 10));
            }
            else
            {
                QuestObject.GetComponent<RectTransform>().Rotate(new Vector3(0f, 0f, -Time.deltaTime * 10));
            }
        }

        if(questAnimText)
        {
            // Counts frames, not seconds. Font size grows by one and alpha falls by 0.03 each
            // frame, so the text is fully transparent after about 34 frames and is hidden at frame
            // 200.
            questAnimTimeText += 1;
            questCompletedObject.fontSize+= 1;
            questCompletedObject.color = new Color(questCompletedObject.color.r, questCompletedObject.color.g, questCompletedObject.color.b, questCompletedObject.color.a - 0.03f);
            if (questAnimTimeText >= 200)
            {
                questAnimText = false;
                questCompletedObject.gameObject.SetActive(false);
            }
        }

    }


    #region Colors
    void LineColors()
    {
        // Integer Random.Range excludes the upper bound, so each of the three modes has the same
        // chance.
        int colorMode = Random.Range(0, 3);

        switch(colorMode)
        {
            case 0:
                MultiColors();
                break;
            case 1:
                DualColors();
                break;
            case 2:
                MonoColors();
                break;
        }
    }

    void MultiColors()
    {
        for (int i = 0; i < lines.Length; i++)
        {
            lines[i].GetComponent<SpriteRenderer>().color = colors[i % colors.Length];
            lines[i].transform.GetChild(0).gameObject.GetComponent<TrailRenderer>().startColor = new Color(colors[i % colors.Length].r, colors[i % colors.Length].g, colors[i % colors.Length].b, trailAlpha);
            lines[i].transform.GetChild(1).gameObject.GetComponent<TrailRenderer>().startColor = new Color(colors[i % colors.Length].r, colors[i % colors.Length].g, colors[i % colors.Length].b, trailAlpha);
            lines[i].transform.GetChild(0).gameObject.GetComponent<TrailRenderer>().sortingOrder = 1;
            lines[i].transform.GetChild(1).gameObject.GetComponent<TrailRenderer>().sortingOrder = 1;
        }
    }

    void DualColors()
    {
        int colorIndex1 = Random.Range(0, colors.Length);
        int colorIndex2 = Random.Range(0, colors.Length);
        // Draws again until the two picks differ; with a single colour the loop is skipped and
        // both stay equal.
        while(colorIndex1 == colorIndex2 && colors.Length > 1)
        {
            colorIndex2 = Random.Range(0, colors.Length);
        }

        for (int i = 0; i < lines.Length; i++)
        {
            // Lines alternate by index: even indexes take the first colour, odd indexes the
            // second.
            if(i%2 == 0)
            {
                lines[i].GetComponent<SpriteRenderer>().color = colors[colorIndex1];
                lines[i].transform.GetChild(0).gameObject.GetComponent<TrailRenderer>().startColor = new Color(colors[colorIndex1].r, colors[colorIndex1].g, colors[colorIndex1].b, trailAlpha);
                lines[i].transform.GetChild(1).gameObject.GetComponent<TrailRenderer>().startColor = new Color(colors[colorIndex1].r, colors[colorIndex1].g, colors[colorIndex1].b, trailAlpha);
                lines[i].transform.GetChild(0).gameObject.GetComponent<TrailRenderer>().sortingOrder = 1;
                lines[i].transform.GetChild(1).gameObject.GetComponent<TrailRenderer>().sortingOrder = 1;
            }
            else
            {
                lines[i].GetComponent<SpriteRenderer>().color = colors[colorIndex2];
                lines[i].transform.GetChild(0).gameObject.GetComponent<TrailRenderer>().startColor = new Color(colors[colorIndex2].r, colors[colorIndex2].g, colors[colorIndex2].b, trailAlpha);
                lines[i].transform.GetChild(1).gameObject.GetComponent<TrailRenderer>().startColor = new Color(colors[colorIndex2].r, colors[colorIndex2].g, colors[colorIndex2].b, trailAlpha);
                lines[i].transform.GetChild(0).gameObject.GetComponent<TrailRenderer>().sortingOrder = 1;
                lines[i].transform.GetChild(1).gameObject.GetComponent<TrailRenderer>().sortingOrder = 1;
            }
        }
    }

    void MonoColors()
    {
        // One colour for every line and trail.
        int colorIndex1 = Random.Range(0, colors.Length);

        for (int i = 0; i < lines.Length; i++)
        {
            lines[i].GetComponent<SpriteRenderer>().color = colors[colorIndex1];
            lines[i].transform.GetChild(0).gameObject.GetComponent<TrailRenderer>().startColor = new Color(colors[colorIndex1].r, colors[colorIndex1].g, colors[colorIndex1].b, trailAlpha);
            lines[i].transform.GetChild(1).gameObject.GetComponent<TrailRenderer>().startColor = new Color(colors[colorIndex1].r, colors[colorIndex1].g, colors[colorIndex1].b, trailAlpha);
            lines[i].transform.GetChild(0).gameObject.GetComponent<TrailRenderer>().sortingOrder = 1;
            lines[i].transform.GetChild(1).gameObject.GetComponent<TrailRenderer>().sortingOrder = 1;
        }
    }
    #endregion

    #region Buttons
    public void Retry()
    {
        // The count survives the scene reload and drives CheckForTutorials in the next round.
        retryCount++;
        PlayerPrefs.SetInt("retryCount", retryCount);
        
        
        if (PlayerPrefs.GetInt("sfx", 1) == 1)
        {
            sfxClick.Play();
        }
        // Reloading scene 0 rebuilds this object, so every field of the round starts over from its
        // initial value.
        SceneManager.LoadScene(0);
    }

    public void CCClicked()
    {
        // Ignored once a line has been started; the choice is saved and also applies to later
        // rounds.
        if(!clickedBefore)
        {
            PlayerPrefs.SetInt("cc", 1);
            cc = 1;
            UpdateCC(cc);

            if (PlayerPrefs.GetInt("sfx", 1) == 1)
            {
                sfxClick.Play();
            }
        }
    }

    public void CCWClicked()
    {
        // Mirror of CCClicked, saving 0 instead of 1.
        if (!clickedBefore)
        {
            PlayerPrefs.SetInt("cc", 0);
            cc = 0;
            UpdateCC(cc);

            if (PlayerPrefs.GetInt("sfx", 1) == 1)
            {
                sfxClick.Play();
            }
        }
    }

    void UpdateCC(int cc)
    {
        
        // Button sprites always follow cc, but line directions change only before the first tap.
        // This lets Start apply the saved value while keeping a running round from being altered.
        if(cc == 1)
        {
            ccBut.sprite = ccActive;
            ccwBut.sprite = ccwNotActive;
            if (!clickedBefore)
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    lines[i].GetComponent<LineRotation>().rotationAngle = true;
                }
            }
        }
        else
        {
            ccBut.sprite = ccNotActive;
            ccwBut.sprite = ccwActive;
            if (!clickedBefore)
            {
                for (int i = 0; i < lines.Length; i++)
                {
                    lines[i].GetComponent<LineRotation>().rotationAngle = false;
                }
            }
        }
    }
    #endregion

    #region Quests
    void UpdateQuests()
    {
        bool isAllQuestsCompleted = true;
        // Reads "quest0" to "quest8" from PlayerPrefs; questText needs an entry for every saved
        // quest, because a completed quest recolours its text.
        for (int i = 0; i < questsCompleted.Length; i++)
        {
            if (PlayerPrefs.GetInt("quest" + i, 0) == 0)
            {
                questsCompleted[i] = false;
                // Quest 8 itself is not among the quests it asks for.
                if (i < 8)
                {
                    isAllQuestsCompleted = false;
                }
            }
            else
            {
                questsCompleted[i] = true;
                questText[i].color = completeQuest;
            }
        }

        // Quest 8 is met once the other eight (0 to 7) are done; QuestCompleted then calls back
        // here, and the second pass finds quest 8 saved too and ends.
        if(isAllQuestsCompleted && !questsCompleted[8])
        {
            QuestCompleted(8);
        }
    }

    void QuestCompleted(int i)
    {
        if(PlayerPrefs.GetInt("quest" + i, 0) == 0) //if not completed before
        {
            PlayerPrefs.SetInt("quest" + i, 1);
            // The highlighted quest button stays until QuestPanel.ClosePanel restores the normal
            // sprite.
            questImage.sprite = questSpriteHighlight;

            questCompletedObject.gameObject.SetActive(true);
            // Undo the last text animation's growth and fade before it runs again.
            questCompletedObject.fontSize -= questAnimTimeText;
            questCompletedObject.color = new Color(questCompletedObject.color.r, questCompletedObject.color.g, questCompletedObject.color.b, 1f);
            questAnimTimeText = 0;
            questAnimText = true;
            sfxTarget.Play();
        }

        // Runs even when the quest was already done, so every call rechecks whether quest 8 is now
        // due.
        UpdateQuests();
    }

    void Win()
    {
        // Quests follow the index of the line first tapped, on or near it, and the direction then
        // in force; several indexes unlock nothing.
        switch(clickedLine)
        {
            case 0:
                if(cc == 0)
                {
                    QuestCompleted(1);
                }
                break;
            case 1:
                break;
            case 2:
                break;
            case 3:
                if (cc == 0)
                {
                    QuestCompleted(1);
                }
                break;
            case 4:
                if (cc == 1)
                {
                    QuestCompleted(0);
                    QuestCompleted(5);
                }
                break;
            case 5:
                if (cc == 1)
                {
                    QuestCompleted(0);
                }
                if (cc == 0)
                {
                    QuestCompleted(3);
                }
				break;
			case 6:
				if (cc == 1) {
					QuestCompleted (2);
				}
				break;
			case 7:
				QuestCompleted (4);
				break;
			case 8:
				break;
			case 9:
				break;
		}

        // isGold is set only through EnableGold, in one round of ten.
        if(isGold)
        {
            QuestCompleted(7);
        }
    }
    #endregion


    void CheckForTutorials()
    {
        // Messages show only while the "tutorial" pref is 0. Retry counts 0 to 2 each pick a
        // message, and from 3 on the text set in the scene stays.
        if(PlayerPrefs.GetInt("tutorial", 0) == 0)
        {
            if (retryCount == 0)
            {
                tutText.text = "Click on one of the lines to collect all the stars.";
            }
            if (retryCount == 1)
            {
                tutText.text = "To win this game retry to accomplish all quests.";
                // The second round also starts the quest button's pulse and swing in Update.
                questAnim = true;
            }
            if (retryCount == 2)
            {
                tutText.text = "You can switch between clockwise and counter clockwise mode.";
            }
        }
    }


    void EnableGold()
    {
        // Changes the look of blueStar and lets a win also complete quest 7.
        blueStar.GetComponent<SpriteRenderer>().sprite = goldStarSprite;
        isGold = true;
    }

    int CalculateNearLine(Vector2 touchPos)
    {
        // Starts above the 4-unit cut-off, so only the distance test limits the search. Strict <
        // keeps the lower index on ties, and -1 comes back when no line centre lies within 4 units
        // of the tap.
        float nearestDistance = 1000f;
        int index = -1;
        for (int i = 0; i < lines.Length; i++)
        {
            // Distance is measured to each line's transform position, not to the edge of its
            // sprite.
            float distance = Vector2.Distance(touchPos, lines[i].transform.position);
            if (distance < nearestDistance && distance < 4f)
            {
                index = i;
                nearestDistance = distance;
            }
        }
        return index;
    }
}
