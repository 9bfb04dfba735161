using UnityEngine;

/// <summary>
/// While on, sways its object back and forth about the rotation it rests in, swayAngle degrees
/// each way.
/// </summary>
[System.Serializable]
public class PropWaggler : MonoBehaviour
{
	public float swayAngle = 5.0f;
	public float swaySpeed = 4.0f;
	
	private bool waggling;
	private Quaternion rest;
	
	public virtual void Start ()
	{
		rest = transform.rotation;
	}
	
	public virtual void Update ()
	{
		if(waggling)
			transform.rotation = rest * Quaternion.AngleAxis(swayAngle * Mathf.Sin(Time.time * swaySpeed), Vector3.forward);
	}
	
	public virtual void WaggleTrigger (bool on)
	{
		waggling = on;
	}
}
