using UnityEngine;

/// <summary>
/// Mutes rather than stops, so the track keeps its place when music is turned back on.
/// </summary>
public class MusicPlayer : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		// Read every frame so the menu toggle takes effect at once.
		if(PlayerPrefs.GetInt("music", 1) == 1)
        {
            GetComponent<AudioSource>().mute = false;
        }
        else
        {
            GetComponent<AudioSource>().mute = true;
        }
	}
}
