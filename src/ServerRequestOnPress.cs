/*
 * NGUI's OnClick message on this object triggers the subclass's PerformRequest.
 */
using UnityEngine;


public abstract class ServerRequestOnPress : MonoBehaviour 
{
    void OnClick()
    {
        PerformRequest();
    }

    protected abstract void PerformRequest();
}
