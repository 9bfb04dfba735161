/*
 * Empty MonoBehaviour; GameStatusController keeps a reference to this type.
 */
using UnityEngine;

[System.Serializable]
public class Player : MonoBehaviour
{
	public virtual void Start ()
	{
	}
	
	public virtual void Update ()
	{
	}
}
