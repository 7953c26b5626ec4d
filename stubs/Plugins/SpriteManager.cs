// Stands in for the sprite-batching library's SpriteManager: the component that owns one sheet's material and sprites and steps their animations.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class SpriteManager : MonoBehaviour
{
	private Material mMaterial;
	private bool mNoBatching;
	// Kept for the renderer; -1 means the material's own queue.
	private int mRenderQueue = -1;
	private List<Sprite> mSprites = new List<Sprite>();

	public SpriteManagerInfo Infos { get; set; }

	public Material material
	{
		get { return mMaterial; }
	}

	public void SetRenderQueue(int queue)
	{
		mRenderQueue = queue;
	}

	public void Init(Material material, int allocBlockSize, bool autoUpdateBounds, bool noBatching)
	{
		mMaterial = material;
		mNoBatching = noBatching;
		renderer.sharedMaterial = material;
	}

	/// <summary>
	/// Applies the sheet's windowed or full-screen filtering to its texture.
	/// </summary>
	public void UpdateFilterMode()
	{
		mMaterial.mainTexture.filterMode = Screen.fullScreen ? Infos.FullScreenFiltering : Infos.WindowedFiltering;
	}

	/// <summary>
	/// True for a no-batching sheet, whose sprites each get a manager of their own.
	/// </summary>
	public bool DuplicateOnCreateSprite()
	{
		return mNoBatching;
	}

	/// <summary>
	/// Makes a sprite showing the first frame of its default animation, with a client GameObject named
	/// after it under the manager's object (which draws it). No animations are added here.
	/// </summary>
	public Sprite InstantiateSprite(SpriteInfo info)
	{
		GameObject client = new GameObject(info.name);
		client.transform.parent = transform;
		Sprite sprite = new Sprite(this, info, client);
		mSprites.Add(sprite);
		if (info.UseZManager)
		{
			ZManager.AddGameObject(client, sprite);
		}
		return sprite;
	}

	internal void RemoveSprite(Sprite sprite)
	{
		mSprites.Remove(sprite);
	}

	/// <summary>
	/// Pixel position in the sheet to UV, with v counted from the bottom.
	/// </summary>
	public Vector2 PixelCoordToUVCoord(Vector2 xy)
	{
		Vector2 result = PixelSpaceToUVSpace(xy);
		result.y = 1f - result.y;
		return result;
	}

	public Vector2 PixelSpaceToUVSpace(Vector2 xy)
	{
		Texture texture = mMaterial.mainTexture;
		return new Vector2(xy.x / texture.width, xy.y / texture.height);
	}

	void Update()
	{
		// Anim-complete callbacks may free sprites or make new ones, so this walks a copy.
		foreach (Sprite sprite in mSprites.ToArray())
		{
			sprite.StepAnim(Time.deltaTime);
		}
	}
}
