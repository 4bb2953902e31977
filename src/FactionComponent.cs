/*
 * Builds a boat's visible mesh from a chosen faction skin and switches its material between the
 * skin's default and a caller-supplied override. SetFaction must run first, because it creates the
 * mesh and picks the renderer that both material methods change. FactionComponentUI only carries a
 * skin selection.
 */
using UnityEngine;

public class FactionComponent : MonoBehaviour {
    [HideInInspector] public int boatId = -1;
    [HideInInspector] public int playerIndex = -1;
    public Transform meshParent;

    private Renderer boatRenderer;
    private bool usingDefaultMaterial = true;

    public FactionSkinSelection factionSkin { get; private set; }

    public Faction Faction {
        get {
            return this.factionSkin.faction; 
        }
    }

    public Renderer BoatRenderer {
        get { return this.boatRenderer; }
    }

    public bool UsingDefaultMaterial {
        get {
            return this.usingDefaultMaterial;
        }
    }



    public void SetFaction(FactionSkinSelection faction) {
        this.factionSkin = faction;
        // The mesh is parented under meshParent with its local transform reset, so it sits at the
        // parent's origin with the parent's scale and orientation.
        GameObject meshInstance = Instantiate(faction.skin.meshPrefab) as GameObject;
        meshInstance.transform.parent = this.meshParent;
        meshInstance.transform.localPosition = Vector3.zero;
        meshInstance.transform.localScale = Vector3.one;
        meshInstance.transform.localRotation = Quaternion.identity;

        // Takes the first renderer found, inactive ones included; a prefab with no renderer throws
        // here.
        this.boatRenderer = meshInstance.GetComponentsInChildren<Renderer>(true)[0];
        this.ApplyDefaultMaterial();
    }

    public void ApplyDefaultMaterial() {
        // The default comes from the prefab's own first renderer, which matches the renderer
        // picked in SetFaction.
        this.boatRenderer.sharedMaterial = this.factionSkin.skin.meshPrefab.GetComponentsInChildren<Renderer>(true)[0].sharedMaterial;
        this.usingDefaultMaterial = true;
    }

    public Material OverrideMaterial(Material newMat) {
        this.usingDefaultMaterial = false;

        // The texture is read from the shared material, since reading .material would make a copy
        // that is never destroyed.
        Material oldMat = this.boatRenderer.sharedMaterial;
        this.boatRenderer.material = newMat;
        // Carries the previously shown texture over to the override, so only the material settings
        // change.
        this.boatRenderer.material.mainTexture = oldMat.mainTexture;

        return this.boatRenderer.material;
    }
}

public class FactionComponentUI : MonoBehaviour {
    public FactionSkinSelection factionSkin = new FactionSkinSelection();
}
