using System.Collections.Generic;
using UnityEngine;

/*
 * This script implements a global object pool that keeps track of prefab instances.
 * Objects that are no longer needed are returned to the pool to be re-used later,
 * instead of being destroyed by the garbage collector.
 */

public class ObjectPool : MonoBehaviour
{
	[System.Serializable]
	public class PooledObjDef
	{
		public GameObject prefab;
		public int startingNum;
	}
	public List<PooledObjDef> poolDefinitions;
	
	private static ObjectPool instance;
	
	private class PooledObject
	{
		public GameObject gameObject;
		public bool inUse;
	}
	
	private class Pool
	{
		private GameObject parentObj;
		private PooledObjDef poolDef;
		private List<PooledObject> objects = new List<PooledObject>();
		
		public Pool(PooledObjDef definition, GameObject parent)
		{
			poolDef = definition;
			parentObj = parent;
			ExpandPool(definition.startingNum);
		}
		
		private void ExpandPool(int num)
		{
			for (int i=0; i<num; ++i)
			{
				// Pooled copies are made eagerly and stay inactive under the pool object until
				// they are fetched.
				GameObject obj = Instantiate(poolDef.prefab) as GameObject;
				// The pool dictionary is keyed by name, so Release can only find an object if its
				// name matches the prefab's name.
				obj.name = poolDef.prefab.name; // instantiate creates a name with a (clone) suffix, remove it.
				obj.SetActive(false);
				obj.transform.parent = parentObj.transform;
				// Objects survive scene loads along with the pool.
				DontDestroyOnLoad(obj);
				
				PooledObject poolObj = new PooledObject();
				poolObj.gameObject = obj;
				poolObj.inUse = false;
				
				objects.Add(poolObj);	
			}
		}
		
		public GameObject Fetch()
		{
			for (int i=0; i<objects.Count; ++i)
			{
				PooledObject obj = objects[i];
				
				if (!obj.inUse)
				{
					obj.inUse = true;
					obj.gameObject.SetActive(true);
          // A fetched object is detached from the pool object and sits at the scene root.
          obj.gameObject.transform.parent = null;
					return obj.gameObject;
				}
			}
			
 			// This path is reached only when every object is in use. After adding one, the
 			// recursive call is sure to find a free slot.
 			Debug.LogWarning("Expanding object pool for prefab: " + poolDef.prefab.name);
			// If we made it to here, all items in the pool are used.
			// Expand the pool so that we don't encounter this issue.
			ExpandPool(1);
			
			return Fetch();
		}
		
		public void Release(GameObject obj)
		{
			for (int i=0; i<objects.Count; ++i)
			{
        PooledObject p = objects[i];
				// The search is linear, so releasing costs time proportional to the pool's size.
				if (p.gameObject == obj)
				{
					p.inUse = false;
          obj.SetActive(false);
          obj.transform.parent = parentObj.transform;
					return;
				}
			}
			
			Debug.LogError("Trying to release " + obj + " to object pool, but it is not in this pool!"); 
		}
		
		/// <summary>
		/// This frees every object without re-parenting it to the pool object, unlike Release.
		/// </summary>
		public void ReleaseAll()
		{
			for (int i=0; i<objects.Count; ++i)
			{
        PooledObject p = objects[i];
        p.inUse = false;
        p.gameObject.SetActive(false);
			}	
		}
	}
	
	private Dictionary<string, Pool> objectPools = new Dictionary<string, Pool>();
	/// <summary>
	/// Every fetched object is queued here and handled in the next Update.
	/// </summary>
	private List<GameObject> objsToStartNextFrame = new List<GameObject>(); // workaround so that pooled objects can use the Start() method. Everything is instantiated on startup, so Start() never really gets called again.
		
	void Awake()
	{
		instance = this;
		
		DontDestroyOnLoad(gameObject);
		
		foreach (PooledObjDef def in poolDefinitions)
    {
			// Pools are keyed by prefab name, so a later definition with the same name replaces
			// the earlier pool.
			objectPools[def.prefab.name] = new Pool(def, gameObject);
    }
	}
	
	void Update()
	{
		foreach (GameObject obj in objsToStartNextFrame)
		{
			if (obj == null) {
				continue;
			}
			
			ObjectHadStartCalled startMarker = obj.GetComponent<ObjectHadStartCalled>();	
			if (startMarker == null)
			{
				// First fetch: Unity calls Start() itself, so only mark the object.
				obj.AddComponent<ObjectHadStartCalled>();	
			}
			else
			{
				// On later fetches Start is sent again, because Unity calls Start only once per
				// object.
				obj.BroadcastMessage("Start", SendMessageOptions.DontRequireReceiver);
			}
		}
		objsToStartNextFrame.Clear();		
	}
	
	/* Adds a new pool definition. */
	public static void AddPoolDefinition(GameObject prefab, int startingNum)
	{
		if (instance)
		{
		  instance.AddPoolDefinitionInternal(prefab, startingNum);
		}
	}
	
	public void AddPoolDefinitionInternal(GameObject prefab, int startingNum)
	{
		PooledObjDef def = new PooledObjDef();
		def.prefab = prefab;
		def.startingNum = startingNum;
    poolDefinitions.Add(def);
		
		// An existing pool with this prefab name is replaced, and poolDefinitions keeps both
		// entries.
		objectPools[prefab.name] = new Pool(def, gameObject);
	}
	
	/* Fetch a new object out of the pool. */
	public static GameObject Fetch(GameObject prefab)
	{
		if (instance)
		{
		  return instance.FetchObject(prefab);
		}
		
		// With no pool instance, the copy keeps its "(Clone)" name, so Release will not accept it.
		return Instantiate(prefab) as GameObject;
	}
	
	/* Release an object that we don't need anymore back to the pool. */
	public static void Release(GameObject obj)
	{
		// Without a pool instance the object is neither released nor destroyed.
		if (instance)
		{
		  instance.ReleaseObject(obj);
		}
	}
	
	/* Release all objects currently in the pool. This is useful when restarting a level */
	public static void ReleaseAll()
	{
		if (instance)
		{
		  instance.ReleaseAllObjects();
		}
	}
	
	private GameObject FetchObject(GameObject prefab)
	{
		if (!objectPools.ContainsKey(prefab.name))
		{
      // An unknown prefab gets a new pool that starts with one object.
      AddPoolDefinitionInternal(prefab, 1);
		}
		
		GameObject obj = objectPools[prefab.name].Fetch();
		objsToStartNextFrame.Add(obj);
		
		return obj;
	}

	private void ReleaseObject(GameObject obj)
	{
    // The lookup goes by the object's name, so renaming a fetched object makes its release fail.
    if (!objectPools.ContainsKey(obj.name))
    {
      Debug.LogError("Trying to release object that didn't come from an object pool!");
      return;
    }
    
		objectPools[obj.name].Release(obj);
	}
	
	private void ReleaseAllObjects()
	{
		foreach (Pool p in objectPools.Values)
		{
			p.ReleaseAll();
		}
	}
}
