using UnityEngine;

/// <summary>
/// Plays the animation that the character's controllers ask for on its object's Animation.
/// </summary>
[System.Serializable]
public class CharacterAnimScheduler : MonoBehaviour
{
	public virtual void SetAnimation (string anim)
	{
		(GetComponent(typeof(Animation)) as Animation).Play(anim);
	}
}
