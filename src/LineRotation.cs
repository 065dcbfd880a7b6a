/*
 * Spins a line about its z axis once it is started, either by a tap through StartRotation or by
 * being struck while at rest. A struck line takes the direction opposite to the line that hit it,
 * and each collision asks the shared CollisionNotes object for its next note.
 */
using UnityEngine;

public class LineRotation : MonoBehaviour {

    public bool rotating = false;
    public bool rotationAngle;
    float force;
    public GameObject sfxCollision;

	// Use this for initialization
	void Start () {
        // Turn per frame falls with mass: mass 1 gives 22.48 degrees each frame and mass 2 gives
        // 11.24, with no deltaTime scaling.
        force = 22.48f/GetComponent<Rigidbody2D>().mass;
	}
	
	// Update is called once per frame
	void Update () {
	    if(rotating)
        {
            if(!rotationAngle)
            {
                transform.Rotate(new Vector3(0f, 0f, force));
            }
            else
            {
                transform.Rotate(new Vector3(0f, 0f, -force));
            }
        }
	}

    void OnCollisionEnter2D(Collision2D col)
    {
        if (PlayerPrefs.GetInt("sfx", 1) == 1)
        {
            sfxCollision.GetComponent<CollisionNotes>().PlayCollision();
        }
        if (!rotating)
        {

            // The colliding object must carry LineRotation; a line that is already rotating keeps
            // its own direction.
            if (col.gameObject.GetComponent<LineRotation>().rotationAngle)
            {
                rotationAngle = false;
            }
            else 
            {
                rotationAngle = true;
            }
            rotating = true;
        }

    }

    public void StartRotation()
    {
        rotating = true;
    }
}
