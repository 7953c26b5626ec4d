using UnityEngine;

/// <summary>
/// Class that retrieve or modify another script's texture.
/// </summary>
public class TextureModifier {
	/// <summary>
	/// Available pattern which are going to be applied on material's texture
	/// </summary>
	public enum Pattern { Checker, MosquitoNet, VerticalLines, HorizontalLines };

	/// <summary>
	/// Apply a checker pattern on an element's material.
	/// Warning : use a lot of ram...
	/// </summary>
	/// <param name="mat">
	/// Material containing the texture
	/// </param>
	/// <param name="pattern">
	/// Pattern which is going to be applied
	/// </param>
	/// <param name="preserveAlpha">
	/// If true, alpha channel won't be modified, else it will be fully opaque
	/// </param>
	public static void ApplyCheckerPattern(Material mat, Pattern pattern, bool preserveAlpha) {
		// Extract pixels from main texture
		Texture2D previousSprite = mat.mainTexture as Texture2D;
		// GetPixels needs a texture with read/write enabled. The copy below means each call
		// allocates a new texture and leaves the original untouched.
		Color[] pixels = previousSprite.GetPixels();

		// Duplicate Texture to create a writable texture (editor texture are not writable at runtime)
		// detailed here : http://forum.unity3d.com/threads/72298-Runtime-texture-changes-%28SetPixel-version-1-%29
		Texture2D sprite = Object.Instantiate(previousSprite) as Texture2D;
		
		// Pixels come in rows; despite the names, `width` is the row and `height` the column. With
		// a 4-pixel-wide texture, i = 6 gives row 1, column 2.
		for (int i = 0; i < pixels.Length; ++i) {
			// Get current Width and Height of the current pixel
			int width = i / sprite.width;
			int height = i % sprite.width;
			
			// This piece of code is ugly, since alpha layer need to be handled specifically 
			switch (pattern) {
			case Pattern.Checker:
				// '+' binds tighter than '&', so this tests the parity of row plus column.
				pixels[i].r = pixels[i].g = pixels[i].b = ((width + height & 1) == 0) ? 1.0f : 0.0f;
				break;
			case Pattern.MosquitoNet:
				// Odd cells are skipped entirely, alpha included. Even cells are white on even
				// rows and black on odd ones.
				if ((width + height & 1) != 0) {
					continue;
				}
				pixels[i].r = pixels[i].g = pixels[i].b = ((width & 1) == 0) ? 1.0f : 0.0f;
				break;
			case Pattern.VerticalLines:
				pixels[i].r = pixels[i].g = pixels[i].b = ((height & 1) == 0) ? 1.0f : 0.0f;
				break;
			case Pattern.HorizontalLines:
				pixels[i].r = pixels[i].g = pixels[i].b = ((width & 1) == 0) ? 1.0f : 0.0f;
				break;
			default:
				break;
			}
			if (!preserveAlpha) {
				pixels[i].a = 1.0f;
			}
		}

		// Update texture with new pixel array
		sprite.SetPixels(pixels);
		// Apply uploads the pixels; without it SetPixels has no visible effect.
		sprite.Apply();
		mat.mainTexture = sprite;
	}
}
