/*
 * Scrolls a texture offset each frame at scrollSpeed per second. It uses the target renderer's
 * material or, failing that, the material of a UIWidget on this object.
 */
using UnityEngine;

public class ScrollMaterial : MonoBehaviour
{
	public Renderer targetRenderer;
	public Vector3 scrollSpeed;
	public string materialPropertyName = "_MainTex";
	
	private Vector3 scrollOffset;
	private Material thisMaterial;
	
	void Start() 
	{
		if (targetRenderer != null)
		{
			thisMaterial = targetRenderer.material;
		}
		else
		{
			UIWidget widget = GetComponent<UIWidget>();
			if (widget != null)
			{
				thisMaterial = widget.material;
			}
		}
		
		if (thisMaterial != null)
		{
			scrollOffset = thisMaterial.GetTextureOffset(materialPropertyName);
		}
		else
		{
			// Disabling stops Update, which needs a material.
			enabled = false;
		}
	}
	
	void Update()
	{
		scrollOffset += scrollSpeed * Time.deltaTime;
		thisMaterial.SetTextureOffset(materialPropertyName, scrollOffset);
	}
}
