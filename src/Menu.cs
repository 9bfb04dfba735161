/*
 * A textured quad that shows the intro or an ending picture at p1 and blocks NPC selection while
 * it is shown. NPCSelector calls Trigger when the player nods at the Menu-tagged object; Trigger
 * slides the quad to p2 over 80 frames, unlocks selection and reloads the scene if an ending was
 * showing.
 */
using UnityEngine;

[System.Serializable]
public class Menu : MonoBehaviour
{
	public NPCSelector selector;
	public Texture intro;
	public Texture gameLostInnocent;
	public Texture gameLostMood;
	public Texture gameWon;

	public Transform p1, p2;
	
	public bool gameOver;
	
	public int coolDown;
	public bool isCoolDown;
	public virtual void Start ()
	{
		renderer.material.mainTexture = intro;
		selector.menuLock = true;
		transform.position = p1.position;
	}
	
	public virtual void Update ()
	{
		// Each cooldown frame moves the quad a tenth of the remaining way to p2; after 80 frames
		// it snaps there.
		if(isCoolDown)
		{
			coolDown--;
			transform.position = Vector3.Lerp(transform.position, p2.position, 0.1f);
			if(coolDown <= 0)
			{
				isCoolDown = false;
				transform.position = p2.position;
				if(gameOver)
					Application.LoadLevel(Application.loadedLevel);
			}
		}
	}
	
	/// <summary>
	/// Each ending swaps the texture, relocks selection, returns the quad to p1 and sets gameOver
	/// so that the next Trigger restarts the level.
	/// </summary>
	public virtual void GameWon ()
	{
		renderer.material.mainTexture = gameWon;
		selector.menuLock = true;
		transform.position = p1.position;
		gameOver = true;
	}
	
	public virtual void GameLostInnocent ()
	{
		renderer.material.mainTexture = gameLostInnocent;
		selector.menuLock = true;
		transform.position = p1.position;
		gameOver = true;
	}
	
	public virtual void GameLostMood ()
	{
		renderer.material.mainTexture = gameLostMood;
		selector.menuLock = true;
		transform.position = p1.position;
		gameOver = true;
	}
	
	public virtual void Trigger ()
	{
		coolDown = 80;
		isCoolDown = true;
		selector.menuLock = false;
	}
}
