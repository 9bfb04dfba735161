using UnityEngine;

/// <summary>
/// Watches the head it sits on: nodding is true for one frame when the head's forward has dipped
/// more than dipAmount below where it rested and come back up within maxTime seconds. A head that
/// stays down, or only turns, rests in its new pose.
/// </summary>
[System.Serializable]
public class NodListener : MonoBehaviour
{
	public bool nodding;
	public float dipAmount = 0.2f;
	public float maxTime = 0.5f;
	
	private float restHeight;
	private float dipStart = -1;
	
	public virtual void Update ()
	{
		float height = transform.forward.y;
		bool down = restHeight - height > dipAmount;
		nodding = dipStart >= 0 && !down && Time.time - dipStart <= maxTime;
		if(down && dipStart < 0)
			dipStart = Time.time;
		else if(!down || Time.time - dipStart > maxTime)
		{
			dipStart = -1;
			restHeight = height;
		}
	}
}
