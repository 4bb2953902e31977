using UnityEngine;

/*
 * Script to do a prefab replacement, helps prevent accidentally unpacking prefabs.
 */
[ExecuteInEditMode]
public class PrefabReplacement : MonoBehaviour {
  public Transform parent;
  public Transform newParent;
  public GameObject prefab;
  public Vector3 rotOffset;

  /// <summary>
  /// Nothing here acts on this flag.
  /// </summary>
  public bool performReplacement = false;
}
