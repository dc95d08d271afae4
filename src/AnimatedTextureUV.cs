using UnityEngine;

[AddComponentMenu("MELNOVIA/AnimatedTextureUV")]
public class AnimatedTextureUV : MonoBehaviour 
{
	public int UVAnimationTileX = 24;
	public int UVAnimationTileY = 1;
	public float FramesPerSecond = 30;
	
	void Update()
	{
		// Calculate index
		int   index = (int)(Time.time * FramesPerSecond);
		
		// Repeat when exhausting all frames
		index = index % (UVAnimationTileX * UVAnimationTileY);
		
		// Size of every tile
		Vector2 size = new Vector2(1f / UVAnimationTileX, 1f / UVAnimationTileY);
		
		// calculate u/v coordinates
		int u = index % UVAnimationTileX;
		int v = index / UVAnimationTileX;
		// Rows count from the top: v = 0 gives an offset of 1 - size.y, the top row of the
		// texture.
		Vector2 uv = new Vector2(u * size.x, 1f - size.y - v * size.y);
		
		// Mesh Renderer must enable
		GetComponent<Renderer>().material.SetTextureOffset("_MainTex", uv);
		GetComponent<Renderer>().material.SetTextureScale("_MainTex", size);
	}
}
