/*
 * Marks a star as collected the first time anything enters its trigger, then plays a one-second
 * spin, grow and fade before clearing its sprite.
 */
using UnityEngine;

public class Targets : MonoBehaviour {
    public bool isTouched = false;
    bool isFinishing = false;
    float finishingTime = 0f;
    public GameObject sfxStar;

    bool collided = false;

    void OnTriggerEnter2D(Collider2D co)
    {
        // LineNew polls isTouched each frame for its win check.
        isTouched = true;
        if (PlayerPrefs.GetInt("sfx", 1) == 1 && !collided)
        {
            sfxStar.GetComponent<AudioSource>().Play();
            collided = true;
        }
        // Removing the collider stops any further triggers, so the sound plays at most once.
        Destroy(GetComponent<BoxCollider2D>());
        isFinishing = true;
    }

    void Update()
    {
        if(isFinishing)
        {
            finishingTime += Time.deltaTime;
            transform.Rotate(new Vector3(0f, 0f, 4f));
            transform.localScale = new Vector3(1 + finishingTime, 1 + finishingTime, 1f);

            // Alpha 1 - 2t makes the star invisible at 0.5 s, halfway through a spin that turns 4
            // degrees each frame.
            GetComponent<SpriteRenderer>().color = new Color(GetComponent<SpriteRenderer>().color.r, GetComponent<SpriteRenderer>().color.g, GetComponent<SpriteRenderer>().color.b, 1 - finishingTime * 2);

            if(finishingTime > 1)
            {
                GetComponent<SpriteRenderer>().sprite = null;
                isFinishing = false;
            }
        }
    }
}
