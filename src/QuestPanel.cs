/*
 * Slides the quest panel between its starting position and the canvas origin, using the same timed
 * per-frame steps and final snap as MenuPanel. Closing also restores the quest button's normal
 * sprite, clearing the highlight that LineNew sets when a quest is completed.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestPanel : MonoBehaviour {
    public Image questImage;
    public Sprite questSpriteNormal;

    bool isOpening = false, isClosing = false;
    public bool isOpen;
    Vector2 targetPos = Vector2.zero;

    float openingTime = 0f, closingTime = 0f;
    Vector2 initialPos;
    public AudioSource sfxClick;
    // Use this for initialization
    void Start () {
        initialPos = GetComponent<RectTransform>().localPosition;
    }

    // Update is called once per frame
    void Update()
    {
        if (isOpening)
        {
            // Frames of 0.1 s or more are skipped, so resuming after a pause does not make the
            // panel jump.
            if (Time.deltaTime < 0.1) //For issues when in focus again.
            {
                openingTime += Time.deltaTime;
                // Each step is the full distance times deltaTime/0.5, so the steps over about 0.5
                // s add up to the whole distance before the snap.
                float posX = (targetPos.x - initialPos.x) * Time.deltaTime / 0.5f;
                float posY = (targetPos.y - initialPos.y) * Time.deltaTime / 0.5f;
                GetComponent<RectTransform>().localPosition = new Vector2(GetComponent<RectTransform>().localPosition.x + posX, GetComponent<RectTransform>().localPosition.y + posY);
                if (openingTime > 0.5f)
                {
                    GetComponent<RectTransform>().localPosition = new Vector2(targetPos.x, targetPos.y);
                    isOpening = false;
                    // LineNew starts ignoring taps only from here; during the slide in, a tap
                    // still reaches the game.
                    isOpen = true;
                }
            }
        }

        if (isClosing)
        {

            if (Time.deltaTime < 0.1) //For issues when in focus again.
            {
                closingTime += Time.deltaTime;
                float posX = -(targetPos.x - initialPos.x) * Time.deltaTime / 0.5f;
                float posY = -(targetPos.y - initialPos.y) * Time.deltaTime / 0.5f;
                GetComponent<RectTransform>().localPosition = new Vector2(GetComponent<RectTransform>().localPosition.x + posX, GetComponent<RectTransform>().localPosition.y + posY);
                if (closingTime > 0.5f)
                {
                    GetComponent<RectTransform>().localPosition = new Vector2(initialPos.x, initialPos.y);
                    isClosing = false;
                    isOpen = false;
                }
            }
        }
    }

    public void OpenPanel()
    {
        openingTime = 0f;
        isOpening = true;
        if (PlayerPrefs.GetInt("sfx", 1) == 1)
        {
            sfxClick.Play();
        }
    }

    public void ClosePanel()
    {
        closingTime = 0f;
        isClosing = true;
        // Swaps back the sprite that LineNew.QuestCompleted highlighted.
        questImage.sprite = questSpriteNormal;

        if (PlayerPrefs.GetInt("sfx", 1) == 1)
        {
            sfxClick.Play();
        }
    }

}
