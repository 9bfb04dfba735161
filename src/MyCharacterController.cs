/*
 * Runs one character's script of steps, held in parallel arrays indexed by curIndex. Each step
 * names a waypoint, a look point, a wait in frames, an animation, a sound and an optional trigger
 * string. When a step's timer reaches zero, its trigger goes to
 * GameStatusController.DoTriggerAction, and the character then walks to the next waypoint or
 * starts waiting there. A negative wait marks a resting step that pauses until RealTrigger or
 * SilentTrigger resets the timer, and an unsilenced stop releases the global lock through Unlock.
 */
using UnityEngine;

[System.Serializable]
public class MyCharacterController : MonoBehaviour
{
	public GameStatusController controller;
	
	public string label;
	
	public NodActivatee activator;
	
	public bool becomeInactiveWhenFinished;
	public Transform[] waypoints;
	public Transform[] lookpoints;
	public int[] times;
	public string[] anims;
	public AudioClip[] sounds;
	public bool[] soundsDontLoop;
	public string[] triggers;
	public GameObject synchWith;
	public bool suppressInitialStuff;
	public CharacterAnimScheduler animScheduler;
	public bool[] randomTalkSound;
	public RandomTalk randomTalkGenerator;
	public string walkAnim = "walk";
	public AudioClip walkSound;
	
	public bool currentController;
	private bool isCarryingObject;
	/// <summary>
	/// Set by SilentTrigger so that a synchronised run reaching its resting step does not call
	/// Unlock for a lock it never took.
	/// </summary>
	private bool silenced;
	
	private bool isWalking = false;
	
	private int curTimer = -1;
	public Transform curWaypoint, curLookPoint;
	private Transform lastWaypoint;
	
	private int curIndex;
	
	private string curAnimation;
	private AudioClip curSound;
	
	public float speed = 0.1f;
	private float startTime;
	private float journeyLength;
	
	public Transform target;
	public float smooth = 5.0f;
	
	private AudioSource asource;
	

	public virtual void Start ()
	{
		asource = gameObject.AddComponent("AudioSource") as AudioSource;
		asource.loop = true;
		
		curWaypoint = waypoints[0];
		curLookPoint = lookpoints[0];
		curTimer = times[0];
		
		// With suppressInitialStuff the controller stays inactive, so Update does nothing until
		// RealTrigger activates it.
		if(!suppressInitialStuff)
		{
			StartAnimAndSoundLoops(anims[curIndex], sounds[curIndex]);
			currentController = true;
		}
	}

	public virtual void Trigger ()
	{
		if(activator != null)
			activator.disabled = true;
		controller.RequestLock(this, false);
	}
	
	/// <summary>
	/// Setting curTimer to 0 makes the next Update end the current step at once, firing its trigger
	/// and advancing; a synchWith partner advances alongside it silently.
	/// </summary>
	public virtual void RealTrigger ()
	{
		curTimer = 0;
		silenced = false;
		
		if(!currentController)
		{
			StartAnimAndSoundLoops(anims[curIndex], sounds[curIndex]);
			currentController = true;
		}

		if(synchWith != null)
		{
			var synchCtrl = synchWith.GetComponent("MyCharacterController") as MyCharacterController;
			synchCtrl.SilentTrigger();
		}
	}
	
	public virtual void TriggerHighPriority ()
	{
		controller.RequestLock(this, true);
	}
	
	public virtual void SilentTrigger ()
	{
		curTimer = 0;
		silenced = true;
	}
	
	/// <summary>
	/// A different clip, including null, stops the current sound. Animation and sound restart only
	/// when they change, so consecutive steps with the same ones keep playing. The loop flag comes
	/// from soundsDontLoop at curIndex, even for the walk sound.
	/// </summary>
	public virtual void StartAnimAndSoundLoops (string anim, AudioClip sound)
	{
		if(curSound != null && curSound != sound)
		{
			asource.Stop();
		}
		
		var oldSnd = curSound;
		var oldAnim = curAnimation;
		
		curAnimation = anim;
		curSound = sound;
		
		if(curAnimation != "" && curAnimation != oldAnim && animScheduler)
		{
			animScheduler.SetAnimation(curAnimation);
		}
		
		if(curSound != null && curSound != oldSnd)
		{
			asource.clip = curSound;
			asource.loop = !soundsDontLoop[curIndex];
			asource.Play();
		}
		
	}
	
	public virtual void Update ()
	{
		if(!currentController)
		{
			if(asource.isPlaying)
				asource.Stop();
			return;
		}
		
		if(curLookPoint != null)
		{
			int rotSpeed = 2;
			// The look direction is flattened to the horizontal plane so the character turns
			// without tilting.
			var lookPos = curLookPoint.position - transform.position;
			lookPos.y = 0;
			var rotation = Quaternion.LookRotation(lookPos);
			
			transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * rotSpeed);		
		}
		
		if(isWalking)
		{
			MoveTowardsWaypoint(curWaypoint);
		}
		else
		{
			// Negative times are never decremented and never equal zero, so a step with a negative
			// wait holds until a trigger resets curTimer. Example: with times {60, -1}, step 0's
			// trigger fires 60 frames after activation and step 1 becomes a resting stop.
			if(curTimer > 0)
				curTimer--;
			
			if(curTimer == 0)
			{
				if(!string.IsNullOrEmpty(triggers[curIndex]))
					controller.DoTriggerAction(triggers[curIndex]);
					
				curIndex++;
				
				lastWaypoint = curWaypoint;
				
				// Advancing past the last array entry throws, so every script has to end on a
				// negative-time step.
				curWaypoint = waypoints[curIndex];
				curLookPoint = lookpoints[curIndex];
			
				// This compares the two waypoints, not the character's position, so waypoints
				// within 0.5 units of each other count as one spot and no walk happens.
				if(!IsCloseToDestination())
				{					
					isWalking = true;
					StartAnimAndSoundLoops(walkAnim, walkSound);
					
					startTime = Time.time;
					journeyLength = Vector3.Distance(lastWaypoint.position, curWaypoint.position);
				}
				else
				{
					curTimer = times[curIndex];
					StartAnimAndSoundLoops(anims[curIndex], sounds[curIndex]);
					
					// Reaching a resting step after a real trigger ends this controller's turn: it
					// releases the lock and, if configured, goes inactive, which also stops its
					// sound.
					if(curTimer < 0 && !silenced)
					{
						if(becomeInactiveWhenFinished)
							currentController = false;
						controller.Unlock();
					}
				}
			}
		}
	}
	
	public virtual bool IsCloseToDestination ()
	{
		float d = Vector3.Distance(lastWaypoint.position, curWaypoint.position);

		return d <= 0.5f;
	}
	
	
	/// <summary>
	/// Progress is elapsed time times speed divided by the leg length; with speed 0.1 and a 2-unit
	/// leg the walk takes 20 seconds. Legs of 0.5 or less never start a walk, so journeyLength is
	/// never zero here. The arrival block repeats the waiting-step logic from Update.
	/// </summary>
	public virtual void MoveTowardsWaypoint(object waypoint)
	{
	    // Distance moved equals elapsed time times speed..
	    float distCovered = (Time.time - startTime) * speed;
	
	    // Fraction of journey completed equals current distance divided by total distance.
	    float fracJourney = distCovered / journeyLength;
	
	    // Set our position as a fraction of the distance between the markers.
	    transform.position = Vector3.Lerp(lastWaypoint.position, curWaypoint.position, fracJourney);
	
	    if(fracJourney >= 1)
	    {
	    	isWalking = false;
	    	
	    	curTimer = times[curIndex];
			StartAnimAndSoundLoops(anims[curIndex], sounds[curIndex]);
			
	        if(curTimer < 0 && !silenced)
			{
				if(becomeInactiveWhenFinished)
					currentController = false;
				controller.Unlock();
			}
			
	    }
	}
}
