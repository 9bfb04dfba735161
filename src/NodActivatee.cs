using UnityEngine;

[System.Serializable]
public class NodActivatee : MonoBehaviour
{
	public MyCharacterController myParent;
	
	public bool disabled;
	
	/// <summary>
	/// Hides the inherited name so it can be set separately in the inspector.
	/// </summary>
	public new string name;
	
	// Use this for initialization
	public virtual void Start ()
	{
	}
	
	// Update is called once per frame
	public virtual void Update ()
	{
	}
}
