using UnityEngine;

/// <summary>
/// A texture widget with its own instance of its material, so setting its texture leaves the other
/// widgets that share the material as they are.
/// </summary>
public class UITextureInstanced : UITexture
{
    private Material instance;

    /// <summary>
    /// The widget's own copy of the shared material, once a texture has been set; the shared one
    /// before that.
    /// </summary>
    public override Material material
    {
        get { return instance != null ? instance : base.material; }
        set
        {
            DestroyInstance();
            base.material = value;
        }
    }

    public void SetTexture( Texture2D texture )
    {
        if( instance == null && base.material != null )
        {
            instance = new Material( base.material );
            instance.name = base.material.name + " (Instance)";
        }

        if( instance != null )
        {
            instance.mainTexture = texture;
        }
        mainTexture = texture;
    }

    private void OnDestroy()
    {
        DestroyInstance();
    }

    private void DestroyInstance()
    {
        if( instance != null )
        {
            Destroy( instance );
            instance = null;
        }
    }
}
