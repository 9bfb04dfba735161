/*
 * Central game-state hub that acts on scripted events. Characters report events as string keys to
 * DoTriggerAction, which updates boolean flags in a shared table, moves props between hand and
 * table anchors, starts follow-up character scripts and ends the game through Menu. Character
 * controllers also compete for a single lock: Trigger requests join a queue, and Update starts the
 * front one via RealTrigger and holds the rest back until that controller calls Unlock. Every
 * frame the wine, both gun models and the brandy glide toward whatever anchor their position field
 * currently names, so reassigning those fields is how props change hands. Start must run before
 * Update, because it caches the controllers and creates the lightning audio source.
 */
using UnityEngine;

[System.Serializable]
public class GameStatusController : MonoBehaviour
{
	public Menu menu;
	
	/// <summary>
	/// Scenario state that DoTriggerAction reads and writes; the values are boxed bools, so each
	/// read casts back with (bool).
	/// </summary>
	public Boo.Lang.Hash flags = new Boo.Lang.Hash {
		{ "gunLoaded", false },
		{ "gunSabotaged", false },
		{ "chandelierLoose", false },
		{ "wineSpilled", false },
		{ "colonelDrunk", false },
		{ "brandyServed", false },
		{ "gunTaken", false },
		{ "intervened", false },
		{ "argumentHappened", false }
	};
	
	public System.Type player = typeof(Player);
	
	public GameObject screwObj;
	
	public GameObject chanObj;
	
	public GameObject colonelObj;
	/// <summary>
	/// Filled in Start from the colonel's MyCharacterController components by their order on the
	/// object: index 0 fetches the gun, 1 drinks, 2 fires the gun and 3 is the shame script.
	/// Reordering the components in the scene changes which script each trigger starts.
	/// </summary>
	MyCharacterController colonelCtrlGetGun, colonelCtrlDrink, colonelCtrlFireGun, colonelCtrlShame;
	
	public GameObject hostObj;
	/// <summary>
	/// Host components by order: spillWine starts index 0, shootChandelier with an unloaded gun
	/// starts index 1, and startArgument starts index 2.
	/// </summary>
	MyCharacterController hostCtrl, hostIntCtrl, hostArgueCtrl;
	
	public GameObject hostWifeObj;
	MyCharacterController hostWifeCtrl;
	
	public GameObject adaObj;
	public GameObject billObj;
	public GameObject chuckObj;
	public GameObject delilahObj;
	public GameObject ericObj;
	MyCharacterController adaCtrl, billCtrl, chuckCtrl, delilahCtrl;
	
	public Transform colonelGHand;
	public Transform colonelBHand;
	public Transform chuckHand;
	public Transform delilahHand;
	public Transform hostHand;
	public Transform mantleHand;
	public Transform tableHandD;
	public Transform tableHandC;
	
	public GameObject wineObj;
	public GameObject gunObj;
	public GameObject sabotagedGunObj;
	public GameObject brandyObj;
	
	/// <summary>
	/// Current anchors the props follow; Start sets the first ones and DoTriggerAction reassigns
	/// them to hand the props over.
	/// </summary>
	public Transform winePos;
	public Transform gunPos;
	public Transform brandyPos;
	
	/// <summary>
	/// Controllers waiting for the lock, front first; each entry is cast back to
	/// MyCharacterController when it is taken.
	/// </summary>
	private UnityScript.Lang.Array ctrlQueue = new UnityScript.Lang.Array();
	
	private bool locked;
	
	/// <summary>
	/// Set by Unlock and consumed on the next Update, so the lock is released during this object's
	/// own frame step.
	/// </summary>
	private bool doUnlock;
	
	public AudioClip lightningAudioClip;
	private AudioSource lightningAudioSource;
	
	/// <summary>
	/// Moves obj a frame-rate-scaled share of the way to pos. At 60 fps, 20 * deltaTime is about
	/// 0.33, so a third of the remaining gap closes each frame; once deltaTime reaches 0.05 the
	/// factor clamps to 1 and the object lands exactly on the anchor.
	/// </summary>
	private void SnapTo(GameObject obj, Transform pos)
	{
		obj.transform.position = Vector3.Lerp(obj.transform.position, pos.position, 20 * Time.deltaTime);
		obj.transform.rotation = Quaternion.Lerp(obj.transform.rotation, pos.rotation, 20 * Time.deltaTime);
	}

	public virtual void Start ()
	{
		// Needs at least four controllers on the colonel and three on the host, or the index
		// lookups throw.
		var colonelCtrls = colonelObj.GetComponents(typeof(MyCharacterController));
		colonelCtrlGetGun = colonelCtrls[0] as MyCharacterController;
		colonelCtrlDrink = colonelCtrls[1] as MyCharacterController;
		colonelCtrlFireGun = colonelCtrls[2] as MyCharacterController;
		colonelCtrlShame = colonelCtrls[3] as MyCharacterController;
		
		var hostCtrls = hostObj.GetComponents(typeof(MyCharacterController));
		hostCtrl = hostCtrls[0] as MyCharacterController;
		hostIntCtrl = hostCtrls[1] as MyCharacterController;
		hostArgueCtrl = hostCtrls[2] as MyCharacterController;
		
		hostWifeCtrl = hostWifeObj.GetComponent("MyCharacterController") as MyCharacterController;
		
		adaCtrl = adaObj.GetComponent("MyCharacterController") as MyCharacterController;
		billCtrl = billObj.GetComponent("MyCharacterController") as MyCharacterController;
		chuckCtrl = chuckObj.GetComponent("MyCharacterController") as MyCharacterController;
		delilahCtrl = delilahObj.GetComponent("MyCharacterController") as MyCharacterController;
		
		lightningAudioSource = gameObject.AddComponent("AudioSource") as AudioSource;
		lightningAudioSource.clip = lightningAudioClip;
		
		// Starting anchors are the wine in delilahHand, the gun on mantleHand and the brandy in
		// chuckHand; these replace any values set in the inspector.
		winePos = delilahHand;
		gunPos = mantleHand;
		brandyPos = chuckHand;
	}
	
	/// <summary>
	/// High-priority requests go to the front of the queue and run ahead of earlier normal
	/// requests; repeated requests are kept, so a controller queued twice runs twice.
	/// </summary>
	public virtual void RequestLock (MyCharacterController ctrl, bool highPriority)
	{
		if(highPriority)
			ctrlQueue.unshift(ctrl);
		else
			ctrlQueue.push(ctrl);
	}
	
	public virtual void Unlock ()
	{
		doUnlock = true;
	}
	
	public virtual void Update ()
	{
		SnapTo(wineObj, winePos);
		SnapTo(gunObj, gunPos);
		SnapTo(sabotagedGunObj, gunPos);
		SnapTo(brandyObj, brandyPos);
		
		// Roughly a 1-in-2000 chance per frame, so at 60 fps thunder plays on average about every
		// 33 seconds.
		if(Random.value < 0.0005f)
		{
			lightningAudioSource.Play();
			print("LIGHTNING!");
		}
		
		// The unlock is applied before the queue check, so a waiting controller starts in the same
		// frame the lock is released.
		if(doUnlock)
		{
			doUnlock = false;
			locked = false;
			print("Controller UNLOCKED");
		}
		
		// At most one queued controller starts per frame, and the lock stays held until that
		// controller reaches a resting step and calls Unlock. Direct RealTrigger calls elsewhere
		// bypass this queue.
		if(!locked && ctrlQueue.length > 0)
		{
			print("Controller LOCKED");
			var ctrl = ctrlQueue.shift() as MyCharacterController;
			ctrl.RealTrigger();
			locked = true;
		}
	}
	
	public virtual void PlayGunshot()
	{
		var src = colonelObj.GetComponent(typeof(AudioSource)) as AudioSource;
		print(src.clip);
		src.Play();
	}
	
	/// <summary>
	/// Starts the chandelier object's own scripted controller, moves the victim to the fixed point
	/// (0,-10,0) instead of destroying it, and plays the chandelier's audio source.
	/// </summary>
	public virtual void ChandelierKill (GameObject victim)
	{
		var trigger = chanObj.GetComponent(typeof(MyCharacterController)) as MyCharacterController;
		trigger.RealTrigger();
		victim.transform.position = new Vector3(0, -10, 0);
		var src = chanObj.GetComponent(typeof(AudioSource)) as AudioSource;
		print(src.clip);
		src.Play();
	}
	
	public virtual void BlunderbussKill (GameObject victim)
	{
		victim.transform.position = new Vector3(0, -10, 0);
	}
	
	/// <summary>
	/// Dispatches the strings stored in MyCharacterController.triggers; an unknown string only
	/// prints a message. Cases that call Trigger wait in the lock queue, while cases that call
	/// RealTrigger start at once.
	/// </summary>
	public virtual void DoTriggerAction (string trigger)
	{
		print("Trigger action: " + trigger);
		switch(trigger)
		{
			case "loadGun":
				// Once the gun has been taken, loading and sabotage are ignored.
				if((bool)flags["gunTaken"]) return;
				flags["gunLoaded"] = true;
				break;
			case "loosenChandelier":
				var ctrlr = screwObj.GetComponent("MyCharacterController") as MyCharacterController;
				ctrlr.RealTrigger();
				break;
			case "takeGun":
				flags["gunTaken"] = true;
				// Pointing gunPos at the colonel's hand makes both gun models follow him from the
				// next Update on.
				gunPos = colonelGHand;
				colonelCtrlFireGun.Trigger();
				break;
			case "sabotageGun":
				if((bool)flags["gunTaken"]) return;
				flags["gunSabotaged"] = true;
				print("Sabotaged gun");
				(gunObj.GetComponent(typeof(MeshRenderer)) as MeshRenderer).enabled = false;
				(sabotagedGunObj.GetComponent(typeof(MeshRenderer)) as MeshRenderer).enabled = true;
				break;
			case "serveBrandy":
				flags["brandyServed"] = true;
				brandyPos = colonelBHand;
				colonelCtrlDrink.Trigger();
				break;
			case "spillWine":
				flags["wineSpilled"] = true;
				winePos = tableHandD;
				hostCtrl.RealTrigger();
				break;
			case "drinkBrandy":
				flags["colonelDrunk"] = true;
				brandyPos = tableHandC;
				colonelCtrlGetGun.Trigger();
				break;
			case "loosenChandelier2":
				flags["chandelierLoose"] = true;
				var wag = chanObj.GetComponent("PropWaggler") as PropWaggler;
				wag.WaggleTrigger(true);
				break;
			case "startArgument":
				hostArgueCtrl.RealTrigger();
				break;
			case "argument":
				flags["argumentHappened"] = true;
				// Without an earlier intervention the argument loses the game on mood. With one, a
				// sabotaged gun kills the host and wins; otherwise ericObj is killed and the game
				// is lost as innocent.
				if(!(bool)flags["intervened"])
				{
					menu.GameLostMood();
				}
				else
				{
					if((bool)flags["gunSabotaged"])
					{
						BlunderbussKill(hostObj);
						menu.GameWon();
					}
					else
					{
						BlunderbussKill(ericObj);
						menu.GameLostInnocent();
					}
				}
				break;
			case "intervention":
				gunPos = hostHand;
				flags["intervened"] = true;
				colonelCtrlShame.RealTrigger();
				break;
			// The branches are checked in order. A loaded and sabotaged gun kills the colonel; a
			// loaded gun with the chandelier still fixed loses on mood; a loaded gun with the
			// chandelier loose kills the host if the wine was spilled, otherwise the host's wife.
			// For example, loaded, not sabotaged, loose and no spill reaches the third branch and
			// kills the wife.
			case "shootChandelier":
				if((bool)flags["gunLoaded"] && (bool)flags["gunSabotaged"]) //Game lost, killed colonel
				{
					BlunderbussKill(colonelObj);
					menu.GameLostInnocent();
				}
				else if((bool)flags["gunLoaded"] && !(bool)flags["chandelierLoose"]) //Game lost, didn't kill host
				{
					menu.GameLostMood();
				}
				else if((bool)flags["gunLoaded"] && (bool)flags["chandelierLoose"]) //Game won or lost, depending on wine
				{
					if((bool)flags["wineSpilled"])
					{
						ChandelierKill(hostObj);
						menu.GameWon();
					}
					else
					{
						ChandelierKill(hostWifeObj);
						menu.GameLostInnocent();
					}
				}
				else
				{
					// With the gun not loaded, the host's second controller starts instead and no
					// ending is shown.
					hostIntCtrl.RealTrigger();
				}
				break;
			default:
				print("trigger not found");
				break;
		}
	}
}
