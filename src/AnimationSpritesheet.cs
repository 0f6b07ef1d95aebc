/*
 * Plays a grid of frames from one texture. It scales the material's main texture to a single cell
 * and steps the offset at a fixed frame rate, restarting from the first cell each time the
 * component is enabled.
 */
using UnityEngine;

public class AnimationSpritesheet : DCBase {
	private float startTime;

	public int uvX = 4;
	public int uvY = 2;		
	public float fps = 24f;

	private Vector2 size;
	
	void OnEnable() {
		startTime = Time.time;
		size = new Vector2(1f / uvX, 1f / uvY);
		GetComponent<Renderer>().material.SetTextureScale("_MainTex", size);
		updateOffset(0);
	}

	void Update() {
		int index = (int)((Time.time - startTime) * fps);
		
		// Repeat when exhausting all cells
		index %= uvX * uvY;

		updateOffset(index);		
	}
    
    private void updateOffset(int index) {
		int indexU = index % uvX;
		int indexV = index / uvX;
		
		// Rows count down from the top of the texture. With 4x2 cells, index 5 gives column 1, row
		// 1 and an offset of (0.25, 0).
		Vector2 offset = new Vector2(indexU * size.x, 1.0f - size.y - indexV * size.y);
		
		GetComponent<Renderer>().material.SetTextureOffset("_MainTex", offset);
    }
}
