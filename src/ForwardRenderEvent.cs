/*
 * Passes this object's OnWillRenderObject callback on to the target by message.
 */
using UnityEngine;

public class ForwardRenderEvent : MonoBehaviour
{
	public GameObject target;
	
	public void OnWillRenderObject()
	{
		target.SendMessage( "OnWillRenderObject", SendMessageOptions.DontRequireReceiver );
	}
}
