/*
 * Removes its coin object when any collider enters its trigger.
 */
using UnityEngine;

public class CoinTrigger : MonoBehaviour 
{
	public int value = 0;
	
	void OnTriggerEnter(Collider other) 
	{
		Destroy(this.gameObject);
	}
}
