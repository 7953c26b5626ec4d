/*
 * Bakes the level background and its decor sprites into textures once OnDecorsLoaded has run and
 * the background object exists in the scene. Update polls for both conditions and starts
 * doRenderLater, which waits for the end of the frame. It then builds one quad mesh per decor
 * element, renders everything through prefab cameras, and destroys the temporary objects and
 * itself. On non-iPhone platforms the result is read back into a 1024x1024 texture on a background
 * prefab; on iPhone it is rendered into one or four render-texture prefabs, depending on
 * PlatformConfig.IsHiDef. Afterwards the level's sprite preloading starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Comparison = System.Comparison<LevelElementFactory.DecorElement>;

public class BackgroundBaker : MonoBehaviour
{
	public bool mDecorsAreLoaded = false;
	public string BackgroundGameObjectName = "BackgroundLevel";
	public IList<string> mDecorNames = new List<string>();

	/// <summary>
	/// Loads the numbered background and camera prefabs, registers the background material with
	/// EclipseHandler, renders the camera once and discards it; the background object stays.
	/// </summary>
	public static void Render(int index)
	{
		var backgroundRt = Instantiate(Resources.Load("BackgroundRT/BackgroundRT" + index, typeof(GameObject))) as GameObject;
		var cameraRt = Instantiate(Resources.Load("BackgroundRT/CameraRT" + index, typeof(GameObject))) as GameObject;

		EclipseHandler.Instance().RegisterMaterial(backgroundRt.renderer.sharedMaterial);

		cameraRt.camera.Render();
		Destroy(cameraRt);
		cameraRt = null;
	}

	/// <summary>
	/// Receives the decor names and sets the flag that lets Update start baking.
	/// </summary>
	public void OnDecorsLoaded(IList<string> managerList)
	{
		mDecorNames = managerList;
		mDecorsAreLoaded = true;
	}

	bool DecorsAreLoaded()
	{
		return mDecorsAreLoaded;
	}

	IEnumerator doRenderLater()
	{
		yield return new WaitForEndOfFrame();

		var background = GameObject.Find(BackgroundGameObjectName);

		// The same check as in Update, repeated because the background may have changed by the end
		// of the frame.
		if (DecorsAreLoaded() && background != null)
		{
			var start = DateTime.Now;
			background.layer = LayerMask.NameToLayer("BackgroundAndDecor");

			// Sorts the shared LevelElementFactory list in place by ascending layer, so decor
			// objects are created in layer order.
			LevelElementFactory.DecorElements.Sort((Comparison) ((l1, l2) => l1.layer.CompareTo(l2.layer)));

			// Caches one material per material name, so decors from the same sprite manager share
			// a material.
			var materialMap = new Dictionary<string, Material>();
			var decorContainer = new GameObject("DecorContainer");
			decorContainer.layer = LayerMask.NameToLayer("BackgroundAndDecor");

			foreach (var item in LevelElementFactory.DecorElements)
			{
				var si = item.spriteInfo;
				var materialName = si.ManagerInfo.materialName;

				if (!materialMap.ContainsKey(materialName))
				{
					materialMap[materialName] = si.ManagerInfo.CreateMaterial();
				}

				var mat = materialMap[materialName];

				var obj = new GameObject();
				obj.layer = LayerMask.NameToLayer("BackgroundAndDecor");
				obj.transform.parent = decorContainer.transform;
				// Depth comes from the layer: layer 3 gives z = -0.3, layer 0 gives z = 0. The y
				// value is negated because item.y grows downwards.
				obj.transform.Translate(new Vector3(item.x, -item.y, item.layer * -0.1f));

				var meshFilter = (MeshFilter) obj.AddComponent(typeof (MeshFilter));
				var meshRenderer = (MeshRenderer) obj.AddComponent(typeof (MeshRenderer));
				var mesh = meshFilter.mesh;

				meshRenderer.castShadows = false;
				meshRenderer.receiveShadows = false;
				meshRenderer.sharedMaterial = mat;

				InitVertexInfo(mesh);
				AddDecorMesh(item, meshRenderer, mesh, obj.transform);
			}

			if (Application.platform != RuntimePlatform.IPhonePlayer)
			{
				// Outside the iPhone, the decor is captured into a texture on a PC background
				// object rather than through the numbered prefabs.
				var pcBackgound = Instantiate(AssetLoader.Load<GameObject>("Prefabs/BackgroundPC")) as GameObject;
				var material = Instantiate(AssetLoader.Load<Material>("Materials/BackgroundPC")) as Material;
				pcBackgound.renderer.sharedMaterial = material;

				var tex = new Texture2D(1024, 1024, TextureFormat.RGB24, false);
				tex.filterMode = FilterMode.Bilinear;
				tex.anisoLevel = 0;
				material.mainTexture = tex;

				var rt = new RenderTexture(1024, 1024, 1);
				var cameras = Instantiate(Resources.Load("BackgroundRT/CameraRTPC", typeof (GameObject))) as GameObject;

				if (GraphicUtils.IsDirect3D)
				{
					// On Direct3D the capture camera is shifted by half a unit in x and y before
					// rendering.
					cameras.transform.Translate(0.5f, 0.5f, 0);
				}

				cameras.camera.targetTexture = rt;
				// RenderDontRestore leaves rt as the active target, so the following ReadPixels
				// copies from it into tex.
				cameras.camera.RenderDontRestore();

				var pixelRect = cameras.camera.pixelRect;
				tex.ReadPixels(pixelRect, 0, 0, false);
				tex.Apply();

				Destroy(cameras);

				// In the Windows Editor, rt stays active and is not destroyed, and a warning is
				// logged instead.
				if (Application.platform != RuntimePlatform.WindowsEditor)
				{
					RenderTexture.active = null;
					Destroy(rt);
				}
				else
				{
					Debug.LogWarning("A render target was not released on purpose by " + "the background baker in the Windows Editor.");
				}

				EclipseHandler.Instance().RegisterMaterial(material);
			}
			else
			{
				// High-definition iPhone renders four background parts (1 to 4); otherwise a
				// single one (5).
				if (PlatformConfig.IsHiDef)
				{
					Render(1);
					Render(2);
					Render(3);
					Render(4);
				}
				else
				{
					Render(5);
				}
			}

			// The decor meshes and the source background are no longer needed once rendered into
			// textures.
			Destroy(decorContainer);
			Destroy(background);
			Destroy(gameObject);

			var end = DateTime.Now;
			// Ticks are 100 ns each, so dividing by 10000 gives milliseconds: 25,000,000 ticks is
			// 2500 ms.
			Debug.Log("Durationof baking: " + ((end.Ticks - start.Ticks) / 10000f) + "ms");
			SpriteSet.DoPreloadInGame();
		}
	}

	void Start()
	{
		// In the level editor there is no baking; the baker removes itself at once.
		if (ConfigSwitcher.LevelDesign.IsLevelEditor)
		{
			Destroy(gameObject);
		}
	}

	void Update()
	{
		var background = GameObject.Find(BackgroundGameObjectName);
		// Polls every frame and starts doRenderLater on each frame where both hold; the baker
		// destroys itself once a bake completes.
		if (DecorsAreLoaded() && background != null)
		{
			StartCoroutine(doRenderLater());
		}
	}

	void InitVertexInfo(Mesh mesh)
	{
		// Four zeroed vertices are assigned first so the triangle indices 0 to 3 are valid;
		// AddDecorMesh fills in the real positions.
		mesh.vertices = new Vector3[4];
		mesh.colors = new Color[] {Color.white, Color.white, Color.white, Color.white};
		// Two triangles, (0,3,1) and (3,2,1), cover the quad whose vertices AddDecorMesh orders as
		// top-left, bottom-left, bottom-right, top-right.
		mesh.triangles = new[] {0, 3, 1, 3, 2, 1};
	}

	/// <summary>
	/// Builds the quad for the sprite's first default-animation frame, and writes the
	/// texture-relative UV corner and size back into that spriteoid.
	/// </summary>
	void AddDecorMesh(LevelElementFactory.DecorElement item, MeshRenderer meshRenderer, Mesh mesh, Transform transform)
	{
		var texture = meshRenderer.sharedMaterial.mainTexture;
		var spriteoid = item.spriteInfo.DefaultAnim.Spriteoids[0];
		var localPos = Vector3.zero;

		spriteoid.corner = PixelCoordToUVCoord(texture, spriteoid.pixelUV);
		spriteoid.size = PixelSpaceToUVSpace(texture, spriteoid.spriteSize);

		var scale = item.spriteInfo.ManagerInfo.Scale;
		var originalWidth = spriteoid.logicalSize.x*scale;
		var originalHeight = spriteoid.logicalSize.y*scale;
		// Example: scale 1, logicalSize (64,32) and logicalToSize (1,1) give a 64x32 quad; with
		// offset (10,5), x runs from -10 to 54 and y from 5 down to -27.
		var scaledWidth = spriteoid.logicalToSize.x*originalWidth;
		var scaledHeight = spriteoid.logicalToSize.y*originalHeight;

		float left = spriteoid.offset.x;
		float top = spriteoid.offset.y;

		if (spriteoid.flip)
		{
			// A flipped sprite mirrors its x offset; with the example numbers, left becomes 64 -
			// 10 - 64 = -10, so x runs from 10 to 74.
			left = (scaledWidth - left) - originalWidth;
		}

		float x0 = -left;
		float x1 = x0 + scaledWidth;
		float y0 = top;
		float y1 = y0 - scaledHeight;

		var pos0 = new Vector3(x0, y0);
		var pos1 = new Vector3(x0, y1);
		var pos2 = new Vector3(x1, y1);
		var pos3 = new Vector3(x1, y0);

		mesh.vertices = new Vector3[] {pos0 + localPos, pos1 + localPos, pos2 + localPos, pos3 + localPos};
		// The UVs follow the vertex order: vertex 0 gets corner plus the height, 1 the corner, 2
		// corner plus the width, 3 corner plus the full size.
		mesh.uv = new Vector2[] {spriteoid.corner + Vector2.up*spriteoid.size.y, spriteoid.corner, spriteoid.corner + Vector2.right*spriteoid.size.x, spriteoid.corner + spriteoid.size};
		
		mesh.RecalculateBounds();
	}

	/// <summary>
	/// Divides pixel sizes by the texture size: 64x32 on a 512x512 texture gives (0.125, 0.0625).
	/// </summary>
	Vector2 PixelSpaceToUVSpace(Texture texture, Vector2 xy)
	{
		float w = texture.width;
		float h = texture.height;

		var result = new Vector2(xy.x/w, xy.y/h);

		return result;
	}

	Vector2 PixelCoordToUVCoord(Texture texture, Vector2 xy)
	{
		var result = PixelSpaceToUVSpace(texture, xy);

		// Pixel rows count from the top and UV v from the bottom: pixel (128,64) on 512x512
		// becomes (0.25, 0.875).
		result.y = 1 - result.y;

		return result;
	}
}
