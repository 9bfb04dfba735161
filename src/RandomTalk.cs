/*
 * Empty MonoBehaviour; MyCharacterController holds one in randomTalkGenerator.
 */
using UnityEngine;

[System.Serializable]
public class RandomTalk : MonoBehaviour
{
	public virtual void Start ()
	{
	}
	
	public virtual void Update ()
	{
	}
}
