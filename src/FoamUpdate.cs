/*
 * Animates a material with a sine wave over real time, moving its texture offset vertically and
 * fading one color channel together. Start caches the material, using this object's own renderer
 * when none is assigned, along with its color and offset. Update then eases the offset between
 * offsetMin and offsetMax and writes val01 scaled by maxAlpha into red or green, chosen by layer.
 */
using UnityEngine;

public class FoamUpdate : MonoBehaviour
{
	public Renderer targetRenderer;
		
	public float offsetMin;
	public float offsetMax = 1f;
	public float timeScale = 1f;
	public float timeOffset;
	public float maxAlpha = 1f;
	public int layer;
	public string texture = "_MainTex";
	
	private Material mat;
	private Color color;
	private Vector2 texOffset;
	
	void Start()
	{
		if( targetRenderer == null )
		{
			targetRenderer = renderer;
		}
		
		mat = targetRenderer.material;
		color = mat.GetColor( "_Color" );
		texOffset = mat.GetTextureOffset( texture );
  	}

	void Update()
	{
		// value stays in -1..1 and val01 in 0..1, at a speed set by timeScale; e.g. value 0.5 gives
		// val01 0.75.
		float value = Mathf.Sin( Time.realtimeSinceStartup * timeScale + timeOffset );
		float val01 = value * 0.5f + 0.5f;
		
		texOffset.y = offsetMin + ( ( offsetMax - offsetMin ) * Utility.easeOutQuad( 0f, 1f, val01 ) );
		
		float alpha = val01 * maxAlpha;
		
		// Reads the color back each frame, so only the chosen channel is replaced and the other
		// channels keep what the material currently holds.
		color = mat.GetColor( "_Color" );
		
		// Any layer other than 0 or 1 leaves every channel unchanged, though the offset is still
		// updated.
		if( layer == 0 )
		{
			color.r = alpha;
		}
		else if( layer == 1 )
		{
			color.g = alpha;
		}
		
		mat.SetColor( "_Color", color );
		mat.SetTextureOffset( texture, texOffset );
	}
}
