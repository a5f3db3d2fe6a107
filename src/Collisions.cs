/*
 * Reacts to the player's trigger and collision contacts. Reaching the object named End finishes
 * the level. Touching a tagged pickup updates a counter on LevelEngine, plays a sound and removes
 * the pickup after its animation. Hitting a lock spends a key. LevelEngine.keys and
 * LevelEngine.Artefacts are static, so every script that reads them sees the same values. The keys
 * label and timePassed belong to the LvlEngine instance assigned in the Inspector.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class Collisions : MonoBehaviour
{


    public LevelEngine LvlEngine;
	public GameObject HeartAnim;
	Vector3 LastLockPosition;

	public Sprite arrowOn;

	public AudioSource CoinSound;
	public AudioSource energySound;
	public AudioSource unlockSound;
	public AudioSource arrowSound;
	public AudioSource keySound;
	public AudioSource victorySound;

	public delegate void OnTriggered();

	public Transform GlassFinalParent;
	
	private void OnTriggerEnter(Collider coll)
    {
        if (coll.name == "End")
        {
            GetComponent<MouseMove2D>().OnHitEndColl();
            LvlEngine.StartLevelDone();
			// Each sound plays only when the Sounds preference is 0, which is also what GetInt
			// returns when the key was never set.
			if (PlayerPrefs.GetInt("Sounds")==0) 
			{
				victorySound.Play();
			}
            
        }

		//touch key
		if(coll.tag == "Key")
		{
			coll.transform.GetChild(0).GetComponent<Animation>().Play("KeyOut");
			// The collider is turned off at once, so the pickup cannot be counted twice during the
			// 1.5 seconds it stays alive for its animation.
			coll.enabled = false;
			LevelEngine.keys++;
			LvlEngine.keysText.text = LevelEngine.keys.ToString();

			if (PlayerPrefs.GetInt("Sounds") == 0) {
				keySound.Play();
			}

			Destroy(coll.gameObject, 1.5f);
			
		}

		//Energy
		if (coll.tag == "Energy")
		{
			
			coll.transform.GetChild(0).GetComponent<Animation>().Play("EnergyOut");
			coll.enabled = false;
			// Energy gives back 5 seconds, floored at zero: timePassed 3 becomes -2 and is then
			// clamped to 0.
			LvlEngine.timePassed -= 5;
			if(LvlEngine.timePassed < 0)
			{
				LvlEngine.timePassed = 0;
			}
			

			if (PlayerPrefs.GetInt("Sounds") == 0) {
				energySound.Play();
			}

			Destroy(coll.gameObject, 1.5f);

		}

		//Artefact
		if (coll.tag == "Artefact")
		{
			coll.transform.GetChild(0).GetComponent<Animation>().Play("KeyOut");
			coll.enabled = false;
			LevelEngine.Artefacts++;

			if (PlayerPrefs.GetInt("Sounds") == 0 )
			{
				CoinSound.Play();
			}
			

			Destroy(coll.gameObject, 1.5f);

		}

		//Arrow
		if (coll.tag == "GroundArrow")
		{
			
			coll.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = arrowOn;
			// The arrow object is kept. Turning off its collider makes the sprite swap and sound
			// happen only once.
			coll.enabled = false;

			if (PlayerPrefs.GetInt("Sounds") == 0 )
			{
				arrowSound.Play();
			}
		}


    }

	void OnCollisionEnter(Collision coll)
	{
		if (coll.gameObject.tag =="Lock" && LevelEngine.keys > 0)
		{
			// Contact with the same lock can fire again. Remembering its position keeps a second
			// key from being spent on that lock.
			if (LastLockPosition != coll.transform.position)
			{
				coll.gameObject.GetComponent<Animation>().Play("LockOutAnim");
				LevelEngine.keys--;
				LvlEngine.keysText.text = LevelEngine.keys.ToString();
				LastLockPosition = coll.transform.position;

				if (PlayerPrefs.GetInt("Sounds") == 0 )
				{
					unlockSound.Play();
				}
				
			}
			
		}
	}
}
