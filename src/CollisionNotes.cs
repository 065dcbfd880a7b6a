/*
 * Plays nine clips in a fixed cycle, one per collision, starting from a random clip and wrapping
 * back to the first after the last.
 */
using UnityEngine;

public class CollisionNotes : MonoBehaviour {


    public AudioClip note1, note2, note3, note4, note5, note6, note7, note8, note9;
    AudioClip[] notes = new AudioClip[9];
    int index;

	// Use this for initialization
	void Start () {
        notes[0] = note1;
        notes[1] = note2;
        notes[2] = note3;
        notes[3] = note4;
        notes[4] = note5;
        notes[5] = note6;
        notes[6] = note7;
        notes[7] = note8;
        notes[8] = note9;
        ResetIndex();
    }

    public void PlayCollision()
    {
        if (PlayerPrefs.GetInt("sfx", 1) == 1)
        {
            GetComponent<AudioSource>().PlayOneShot(notes[index]);
        }
        // The position advances even when sfx is off, so the cycle keeps its place.
        index++;
        index %= notes.Length;
    }

    private void ResetIndex()
    {
        // Flooring a value in [0, 8.99] gives 0 to 8, so any of the nine clips can come first.
        index = (int)Mathf.Floor(Random.Range(0f, 8.99f));
    }
}
