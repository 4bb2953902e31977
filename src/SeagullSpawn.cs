/*
 * Pools a fixed number of bird objects and flies them in groups straight across the scene between
 * mirrored x positions. Update counts down a random delay while fewer groups than the target are
 * active, then starts a group. Each group takes one bird, and half the time a second, offset one,
 * from the shared unused list. It moves the bird across by linear interpolation and returns it to
 * the list when done.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class SeagullSpawn : MonoBehaviour
{
	public float minZ = -290;
	public float maxZ = 10;
	public float minMaxX = 200;
	public float minMaxY = 10;
	public float moveSpeed = 10;
	public int maxToSpawn = 5;
	public int targetActiveGroups = 2;
	public float timeBetweenGroupsMin = 5.0f;
	public float timeBetweenGroupsMax = 8.0f;
	
	public GameObject prefab;
	
	private List<Transform> unusedTrans = new List<Transform>();
	
	private int numActiveGroups = 0;
	
	private float timeUntilNextGroup = 0.0f;
	
	public void Start()
	{
		for( int i = 0; i < maxToSpawn; ++i )
		{
			GameObject newObj = Instantiate(prefab) as GameObject;
			unusedTrans.Add(newObj.transform);
			newObj.SetActiveRecursively(false);
		}
	}
	
	public void Update()
	{
		// start another group if we're below target
		if( numActiveGroups < targetActiveGroups )
		{
			timeUntilNextGroup -= Time.deltaTime;
			if( timeUntilNextGroup < 0.0f )
			{
				// The timer starts at zero, so the first group starts on the first frame; later
				// ones wait a random 5 to 8 s by default.
				timeUntilNextGroup = UnityEngine.Random.Range(timeBetweenGroupsMin, timeBetweenGroupsMax);
				StartCoroutine( StartNewGroup() );
			}
		}
	}
	
	public IEnumerator StartNewGroup()
	{
		Vector3 position1 = Vector3.zero;
		Vector3 position2 = Vector3.zero;
		// Both ends share height and a random z; negating one x makes the bird cross, e.g. from
		// -200 to 200 or back.
		position1.x = position2.x = minMaxX;
		position1.y = position2.y = minMaxY;
		position1.z = position2.z = UnityEngine.Random.Range(minZ, maxZ);
	
		if( UnityEngine.Random.value < 0.5f )
			position1.x = -position1.x;
		else
			position2.x = -position2.x;

		// Only the main bird is awaited, so the extra offset bird does not count as its own group.
		numActiveGroups ++;
		
		// sometimes add two in a row for variety		
		if( UnityEngine.Random.value < 0.5f )
		{
			// offset next couple
			Vector3 offset = Vector3.zero;
			offset.x = UnityEngine.Random.Range(5,10);
			offset.y = UnityEngine.Random.Range(2,8);
			offset.z = UnityEngine.Random.Range(-5,5);
			
			StartCoroutine( ActivateAndMoveBirds(position1+offset,position2+offset) );
		}
		
		yield return StartCoroutine( ActivateAndMoveBirds(position1,position2) );
		
		numActiveGroups--;
	}
	
	public IEnumerator ActivateAndMoveBirds(Vector3 position1, Vector3 position2)
	{
		Transform trans = unusedTrans[0];
		unusedTrans.Remove(trans);
		
		trans.gameObject.SetActiveRecursively(true);
		foreach(AnimationState state  in trans.animation)
		{
			state.speed = UnityEngine.Random.Range(0.75f, 1.0f);
		}
		
		// position them
		
		Vector3 direction = (position2-position1);
		trans.rotation = Quaternion.LookRotation(direction, Vector3.up);
		
		// Flight time is distance over speed: 400 units at 10 per second takes 40 s.
		float interpTime = direction.magnitude/moveSpeed;
		
		float alpha = 0.0f;
		while( alpha < 1.0f )
		{
			// The last step can push alpha past 1, but Vector3.Lerp clamps it, so the bird ends
			// exactly at position2.
			alpha += Time.deltaTime/interpTime;
			
			trans.position = Vector3.Lerp(position1,position2,alpha);
			
			yield return null;
		}
		
		// Deactivated and returned to the list for the next group.
		trans.gameObject.SetActiveRecursively(false);
		
		unusedTrans.Add(trans);
	}
}
