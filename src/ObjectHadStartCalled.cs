/*
 * Empty marker component; ObjectPool adds it on an object's first fetch and, when it is already
 * present, rebroadcasts Start.
 */
using UnityEngine;

public class ObjectHadStartCalled : MonoBehaviour 
{
}
