/*
 * Slides the settings panel between its starting position and the canvas origin over half a
 * second, and toggles the music and sfx prefs that other scripts poll. OpenPanel and ClosePanel
 * only reset a timer and set a flag; Update moves the panel a little each frame and snaps it to
 * the end point when time runs out. isOpen turns true only when an opening finishes and false only
 * when a closing finishes, and LineNew ignores taps while it is true.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuPanel : MonoBehaviour {
    public Sprite musicOn, musicOff, sfxOn, sfxOff;
    public Button music, sfx;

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
	void Update () {
        if(isOpening)
        {
            // A frame of 0.1 s or longer is skipped entirely, neither moving the panel nor
            // advancing the timer, so one long frame cannot throw it far past its target.
            if(Time.deltaTime < 0.1) //For issues when in focus again.
            {
                openingTime += Time.deltaTime;
                // Each frame covers deltaTime/0.5 of the whole distance. Starting from (0, -800),
                // a 0.02 s frame moves 32 units up, and the final snap corrects any overshoot
                // after 0.5 s.
                float posX = (targetPos.x - initialPos.x) * Time.deltaTime / 0.5f;
                float posY = (targetPos.y - initialPos.y) * Time.deltaTime / 0.5f;
                GetComponent<RectTransform>().localPosition = new Vector2(GetComponent<RectTransform>().localPosition.x + posX, GetComponent<RectTransform>().localPosition.y + posY);
                if (openingTime > 0.5f)
                {
                    GetComponent<RectTransform>().localPosition = new Vector2(targetPos.x, targetPos.y);
                    isOpening = false;
                    isOpen = true;
                }
            }
        }

        if (isClosing)
        {

            if (Time.deltaTime < 0.1) //For issues when in focus again.
            {
                closingTime += Time.deltaTime;
                // Same step with the sign reversed, ending with a snap back to initialPos.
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
        if (PlayerPrefs.GetInt("sfx", 1) == 1)
        {
            sfxClick.Play();
        }
    }

    public void MusicClicked()
    {
        // The click plays only when music is turned back on, and only if sfx is enabled;
        // MusicPlayer reads this same "music" key every frame to mute its source.
        if (PlayerPrefs.GetInt("music", 1) == 1)
        {
            music.GetComponent<Image>().sprite = musicOff;
            PlayerPrefs.SetInt("music", 0);
        }
        else
        {
            if (PlayerPrefs.GetInt("sfx", 1) == 1)
            {
                sfxClick.Play();
            }
            music.GetComponent<Image>().sprite = musicOn;
            PlayerPrefs.SetInt("music", 1);
        }
    }

    public void SFXClicked()
    {
        // Turning sfx off is silent; the click is heard only when sfx is turned back on.
        if (PlayerPrefs.GetInt("sfx", 1) == 1)
        {
            sfx.GetComponent<Image>().sprite = sfxOff;
            PlayerPrefs.SetInt("sfx", 0);
        }
        else
        {
            sfx.GetComponent<Image>().sprite = sfxOn;
            PlayerPrefs.SetInt("sfx", 1);
            if (PlayerPrefs.GetInt("sfx", 1) == 1)
            {
                sfxClick.Play();
            }
        }
    }
}
