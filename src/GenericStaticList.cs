/*
 * Base for MonoBehaviour singletons that hold a list. On first access, Instance takes the
 * component from the prefab whose path ResourceLookup holds for the derived type. If no path is
 * registered, it adds the component to a new empty GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class GenericStaticList<BaseType, ListType> : MonoBehaviour where BaseType : MonoBehaviour {
	public List<ListType> list = new List<ListType>();
	protected GenericStaticList() {}

	private static BaseType instance;
	public static BaseType Instance {
		get {
			if (instance == null) {
				string resourcePath = ResourceLookup.getResourcePath<BaseType>();
				if (!string.IsNullOrEmpty(resourcePath)) {
					GameObject prefab = Resources.Load(resourcePath) as GameObject;
					instance = prefab.GetComponent<BaseType>();
				} else {
					GameObject singletonGO = new GameObject();
					instance = singletonGO.AddComponent<BaseType>();
				}
			}
			return instance;
		}
	}
}
