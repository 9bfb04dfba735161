/*
 * Empty MonoBehaviour whose four virtual hooks do nothing unless overridden.
 */
using UnityEngine;

[System.Serializable]
public class AdaScript : MonoBehaviour
{
	public virtual void Start ()
	{
	}
	
	public virtual void Update ()
	{
	}

	public virtual void PlayerActivateConspirator ()
	{
	}
	
	public virtual void MoveTo ()
	{
	}
}
