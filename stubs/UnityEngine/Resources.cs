// Stands in for the engine's Resources, Application, WWW, AssetBundle and SystemInfo (local files only, no network).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		OSXWebPlayer = 3,
		WindowsEditor = 7,
		IPhonePlayer = 8,
	}

	public enum SystemLanguage
	{
		English = 10,
	}

	public class TextAsset : Object
	{
		private string mText;

		internal TextAsset(string name, string text)
		{
			this.name = name;
			mText = text;
		}

		public string text { get { return mText; } }

		public override string ToString() { return mText; }
	}

	public sealed class Resources
	{
		private static Dictionary<string, Object> sLoaded = new Dictionary<string, Object>();

		internal static void Reset() { sLoaded.Clear(); }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		// A text asset from Resources/<path>.txt, a prefab from the scene class, or a blank
		// placeholder for art (only when a type is asked for).
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance;
			bool any = type == typeof(Object);
			string key = path + "|" + type.FullName;
			Object cached;
			if (sLoaded.TryGetValue(key, out cached) && cached)
				return cached;

			Object found = null;
			if (any || type == typeof(TextAsset))
				found = LoadText(path);
			if (found == null && (any || type == typeof(GameObject)))
				found = Engine.BuildPrefab(path, true);
			if (found == null && !any)
				found = Placeholder(path, type);
			if (found == null && any)
				found = PlaceholderFile(path);
			if (found != null)
				sLoaded[key] = found;
			return found;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			AsyncOperation op = new AsyncOperation();
			// Nothing is unloaded here and the operation is already done, while Unity frees unused
			// assets asynchronously.
			op.isDone = true;
			return op;
		}

		private static TextAsset LoadText(string path)
		{
			string file = FindFile(Path.Combine(AppContext.BaseDirectory, "Resources"), path + ".txt");
			if (file == null)
				return null;
			return new TextAsset(Path.GetFileName(path), File.ReadAllText(file));
		}

		// Resources paths ignore case, as in Unity.
		private static string FindFile(string folder, string relative)
		{
			string exact = Path.Combine(folder, relative);
			if (File.Exists(exact))
				return exact;
			string current = folder;
			string[] parts = relative.Split('/');
			for (int i = 0; i < parts.Length; i++)
			{
				if (!Directory.Exists(current))
					return null;
				string next = null;
				IEnumerable<string> entries = i == parts.Length - 1 ? Directory.EnumerateFiles(current) : Directory.EnumerateDirectories(current);
				foreach (string entry in entries)
				{
					if (string.Equals(Path.GetFileName(entry), parts[i], StringComparison.OrdinalIgnoreCase))
					{
						next = entry;
						break;
					}
				}
				if (next == null)
					return null;
				current = next;
			}
			return current;
		}

		// An untyped load of art: a blank placeholder file Resources/<path>.mat or .ttf tells its type.
		private static Object PlaceholderFile(string path)
		{
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
			if (FindFile(folder, path + ".mat") != null)
				return Placeholder(path, typeof(Material));
			if (FindFile(folder, path + ".ttf") != null)
				return Placeholder(path, typeof(Font));
			return null;
		}

		private static Object Placeholder(string path, Type type)
		{
			if (!typeof(Texture).IsAssignableFrom(type) && type != typeof(Material) && type != typeof(Font) && type != typeof(AudioClip))
				return null;
			Object asset = (Object)Activator.CreateInstance(type, true);
			asset.name = Path.GetFileName(path);
			Material material = asset as Material;
			if (material != null)
				material.mainTexture = path.Contains("Movie") ? (Texture)new MovieTexture() : new Texture2D();
			return asset;
		}
	}

	public sealed class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		private static LogCallback sLogCallback;
		private static bool sQuitRequested;

		internal static bool quitRequested { get { return sQuitRequested; } }

		internal static void Reset()
		{
			sLogCallback = null;
			sQuitRequested = false;
		}

		internal static void Logged(string text, LogType type)
		{
			if (sLogCallback != null)
				sLogCallback(text, "", type);
		}

		/// <summary>
		/// These three values are fixed in this stub (not the editor, an OS X player, English),
		/// while Unity reports the actual run.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.OSXPlayer; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static string loadedLevelName { get { return Engine.loadedLevelName; } }
		public static int loadedLevel { get { return Engine.loadedLevel; } }
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

		// The setting GAME_DATA_PATH, or a folder under the user's home.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "game-data");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static void LoadLevel(int index)
		{
			string[] names = Engine.sceneNames;
			if (index < 0 || index >= names.Length)
			{
				Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			LoadLevel(names[index]);
		}

		public static void LoadLevel(string name) { Engine.LoadLevel(name, false, null); }

		public static void LoadLevelAdditive(string name) { Engine.LoadLevel(name, true, null); }

		public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.LoadLevel(levelName, true, op);
			return op;
		}

		/// <summary>
		/// The address is only printed here; Unity opens it in the system's browser.
		/// </summary>
		public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL: " + url); }

		public static void Quit()
		{
			Engine.SendToAll("OnApplicationQuit", null, false);
			sQuitRequested = true;
		}

		public static void RegisterLogCallback(LogCallback handler) { sLogCallback = handler; }
	}

	public sealed class WWWForm
	{
		private List<KeyValuePair<string, string>> mFields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { mFields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	// Local files and file:// addresses are read; any other address fails after a frame.
	public sealed class WWW : IDisposable
	{
		private string mUrl;
		private byte[] mBytes = new byte[0];
		private string mError;
		private bool mLocal;
		private int mStartFrame;

		public WWW(string url)
		{
			mUrl = url;
			mStartFrame = Time.frameCount;
			string path = url.StartsWith("file://") ? url.Substring("file://".Length) : (url.Contains("://") ? null : url);
			if (path == null)
			{
				mError = "could not resolve host";
				return;
			}
			mLocal = true;
			try
			{
				mBytes = File.ReadAllBytes(path);
			}
			catch (Exception e)
			{
				mError = "Couldn't open file " + path + ": " + e.Message;
			}
		}

		/// <summary>
		/// The form is ignored, so no fields are posted, unlike Unity, which sends them as a POST.
		/// </summary>
		public WWW(string url, WWWForm form) : this(url) { }

		public string url { get { return mUrl; } }
		/// <summary>
		/// A local read is done as soon as it is built here; in Unity a request is done only once
		/// its download finishes.
		/// </summary>
		public bool isDone { get { return mLocal || Time.frameCount > mStartFrame; } }
		public string error { get { return isDone ? mError : null; } }
		public float progress { get { return isDone ? 1f : 0f; } }
		public byte[] bytes { get { return mBytes; } }
		public string text { get { return Encoding.UTF8.GetString(mBytes); } }
		/// <summary>
		/// Always a blank new texture here, whereas Unity decodes the downloaded image bytes into
		/// one.
		/// </summary>
		public Texture2D texture { get { return new Texture2D(); } }
		public AssetBundle assetBundle { get { return isDone && mError == null ? new AssetBundle() : null; } }

		public void Dispose() { }
	}

	public class AssetBundle : Object
	{
		internal AssetBundle() { }

		/// <summary>
		/// Empty in this stub, whereas Unity returns every asset in the bundle; Unload below also
		/// does nothing.
		/// </summary>
		public Object[] LoadAll() { return new Object[0]; }

		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public sealed class SystemInfo
	{
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		/// <summary>
		/// From here down the values are fixed in this stub, whereas Unity reads them from the
		/// device's hardware and driver.
		/// </summary>
		public static int systemMemorySize { get { return 4096; } }
		public static string graphicsDeviceName { get { return "None"; } }
		public static string graphicsDeviceVendor { get { return "None"; } }
		public static string graphicsDeviceVersion { get { return "None"; } }
		public static int graphicsDeviceID { get { return 0; } }
		public static int graphicsMemorySize { get { return 256; } }
		public static int graphicsPixelFillrate { get { return 0; } }
		public static int graphicsShaderLevel { get { return 20; } }
		public static bool supportsImageEffects { get { return false; } }
		public static bool supportsRenderTextures { get { return true; } }
		public static bool supportsShadows { get { return false; } }
		public static bool supportsVertexPrograms { get { return true; } }
	}
}
