/*
 * Casts a ray along this object's forward direction each frame. A nod while looking at an
 * AI-tagged NPC remembers that NPC's controller and queues it after a delay, and nodding at the
 * Menu-tagged object triggers the menu.
 */
using UnityEngine;

[System.Serializable]
public class NPCSelector : MonoBehaviour
{
	public NodListener myself;
	
	public int coolDown = 100;
	public bool onCoolDown;
	public MyCharacterController charCon;
	
	public Menu menu;
	
	public bool menuLock = true;
	public virtual void Start ()
	{
		myself = GetComponent(typeof(NodListener)) as NodListener;
	}
	
	public virtual void Update ()
	{
		if(onCoolDown)
		{
			coolDown--;
			// coolDown starts at 100 and fires once it drops below zero, about 101 frames after
			// the nod; a later nod at another NPC replaces charCon without restarting the count.
			if(coolDown < 0 && charCon != null)
			{
				charCon.Trigger();
				coolDown = 100;
				charCon = null;
				onCoolDown = false;
			}
		}
		if (Physics.Raycast (transform.position, transform.forward, out RaycastHit hit)) 
		{
			if(hit.collider.gameObject.tag == "AI" && !menuLock)
			{
				var activatee = hit.collider.gameObject.GetComponent(typeof(NodActivatee)) as NodActivatee;
				if(activatee.disabled)
					return;
				
				if(myself.nodding)
				{
					charCon = activatee.myParent;
					onCoolDown = true;
				}
			}
			if(hit.collider.gameObject.tag == "Menu" && myself.nodding)
			{
				menu.Trigger();
			}
		}
	}
}
