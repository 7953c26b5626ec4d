/*
 * Forwards Unity log messages to a list of loggers, each of which is also told about level loads,
 * frames and quit. Awake adds a file logger, which clears the previous log file and writes a
 * header of hardware details. Start then destroys the on-screen text objects, and registers
 * HandleLog with Application.RegisterLogCallback only when at least one logger exists. The
 * on-screen logger shows the last ten messages and memory figures in GUIText labels, and it
 * estimates texture memory from the main textures of enabled renderers.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class OnScreenLog : MonoBehaviour 
{
	#region Interface

	/// <summary>
	/// Hooks each logger receives, mirroring the component's Unity callbacks.
	/// </summary>
	interface Logger
	{
		#region Unity Lifecycle

		void HandleLog( string logString, string stackTrace, LogType type );

		void OnLevelWasLoaded( int level );

		void Update();

		void OnApplicationQuit();

		#endregion
	}

	#endregion

	#region Implementation

	/// <summary>
	/// Draws each text twice, into a label and its shadow label, keeping both in sync.
	/// </summary>
	class OnScreen : Logger
	{
		#region Fields
		
		GUIText label;
		GUIText labelShadow;
		GUIText labelStat;
		GUIText labelStatShadow;
		Queue<string> lines = new Queue<string>();

		double minMemory = double.MaxValue;
		double maxMemory;
		int maxTexMem;
		
		#endregion
		
		#region Constructor
		
		/// <summary>
		/// The three companion objects are found by name, so they must exist at construction.
		/// InitLoggers destroys them, so construction has to come before InitLoggers.
		/// </summary>
		public OnScreen( OnScreenLog osl )
		{
			label = osl.gameObject.GetComponent<GUIText>();
			labelShadow = GameObject.Find("LogConsoleShadow").GetComponent<GUIText>();
			labelStat = GameObject.Find("LogStats").GetComponent<GUIText>();
			labelStatShadow = GameObject.Find("LogStatsShadow").GetComponent<GUIText>();

			labelShadow.text = label.text = string.Empty;
			labelStatShadow.text = labelStat.text = string.Empty;
		}
		
		#endregion
		
		#region Method

		public void HandleLog( string logString, string stackTrace, LogType type )
		{
			// A three-character prefix marks the common types; any other type is shown as its enum
			// name in brackets, e.g. "[Exception] ...".
			switch( type )
			{
			case LogType.Error:
				logString = "### " + logString;
				break;
			case LogType.Warning:
			    logString = "!!! " + logString;
				break;
			case LogType.Log:
				logString = "--- " + logString;
				break;
			default:
				logString = "[" + type + "] " + logString;
				break;
			}

			lines.Enqueue( logString );
			// Caps the buffer at ten: the eleventh message drops the oldest, so at most the newest
			// ten are shown.
			if( lines.Count > 10 )
			{
				lines.Dequeue();
			}

		// The label text is rebuilt from the whole queue on each message.
		StringBuilder text = new StringBuilder();
		foreach(string v in lines)
			{
				text.AppendLine( v );
			}

		labelShadow.text = label.text = text.ToString();
		}

		/// <summary>
		/// Restores the label colours after each level load: yellow text over a black shadow.
		/// </summary>
		public void OnLevelWasLoaded( int level )
		{
			label.material.color = Color.yellow;
			labelShadow.material.color = Color.black;
			labelStat.material.color = Color.yellow;
			labelStatShadow.material.color = Color.black;
		}

		public void Update()
		{
			// memory in MB
			double currMem = (double)MemoryBinding.AvailableMemory / 1048576d;
			// minMemory starts at double.MaxValue and maxMemory at 0, so the first sample sets
			// both. For example, 52428800 bytes free reads as 50.000 MB.
			maxMemory = Math.Max( currMem, maxMemory );
			minMemory = Math.Min( currMem, minMemory );
			
			// texture memory
			int textureMemory = GetTextureMemory();
			maxTexMem = Math.Max( textureMemory, maxTexMem );

			// Each value is right-aligned in eight characters; free memory gets three decimals and
			// texture memory gets one.
			string text = 
				string.Format("Current Free Memory: {0,8:0.000} MB\n Lowest Free Memory: {1,8:0.000} MB\nHighest Free Memory: {2,8:0.000} MB\n\nCurrent Texture Memory: {3,8:0.0} MB\nHighest Texture Memory: {4,8:0.0} MB\n",
				              currMem,
				              minMemory,
				              maxMemory,
				              (double)textureMemory / 1048576d,
				              (double)maxTexMem / 1048576d );
			labelStatShadow.text = labelStat.text = text;
		}

		public void OnApplicationQuit()
		{
		}
		#endregion
	}

	/// <summary>
	/// Appends every log message to a text file under the save path, using a separate name in the
	/// editor.
	/// </summary>
	class FileLogger : Logger
	{
		#region Fields

		/// <summary>
		/// Built once, when the type is first used.
		/// </summary>
		static readonly string fileName = PlatformConfig.GameSavePath + (Application.isEditor ? "/output_log_editor.txt" : "/output_log.txt");
		#endregion

		#region Constructor

		/// <summary>
		/// Deletion failures are swallowed, so an undeletable old log simply has the new header
		/// appended to it.
		/// </summary>
		public FileLogger()
		{
			// reset log
			if( System.IO.File.Exists( fileName ) )
			{
				 try
				{
					System.IO.File.Delete( fileName );
				}
				catch (Exception )
				{
				}
			}
			LogMachine();
		}

		#endregion
		/// <summary>
		/// Writes the start time and SystemInfo values, closed by a dashed line, once per
		/// construction.
		/// </summary>
		private void LogMachine()
		{
			StringBuilder properties = new StringBuilder(200);
			properties.Append("Starts: " + DateTime.Now.ToString());
			properties.Append("\noperatingSystem: ");
			properties.Append(SystemInfo.operatingSystem);
			properties.Append("\nsystemMemorySize: ");
			properties.Append(SystemInfo.systemMemorySize);
			properties.Append("\nprocessorCount: ");
			properties.Append(SystemInfo.processorCount);
			properties.Append("\ngraphicsDeviceVendor: ");
			properties.Append(SystemInfo.graphicsDeviceVendor);
			properties.Append("\ngraphicsDeviceName: ");
			properties.Append(SystemInfo.graphicsDeviceName);
			properties.Append("\ngraphicsDeviceID: ");
			properties.Append(SystemInfo.graphicsDeviceID);
			properties.Append("\ngraphicsMemorySize: ");
			properties.Append(SystemInfo.graphicsMemorySize);
			properties.Append("\ngraphicsPixelFillrate: ");
			properties.Append(SystemInfo.graphicsPixelFillrate);
			properties.Append("\ngraphicsShaderLevel: ");
			properties.Append(SystemInfo.graphicsShaderLevel);
			properties.Append("\nsupportsImageEffects: ");
			properties.Append(SystemInfo.supportsImageEffects);
			properties.Append("\nsupportsRenderTextures: ");
			properties.Append(SystemInfo.supportsRenderTextures);
			properties.Append("\nsupportsShadows: ");
			properties.Append(SystemInfo.supportsShadows);
			properties.Append("\nsupportsVertexPrograms: ");
			properties.Append(SystemInfo.supportsVertexPrograms);
			properties.Append("\n-------------------------------------\n\n");
			AppendText(properties.ToString());
		}

		#region Method
		public void HandleLog (string logString, string stackTrace, LogType type)
		{
			string text = string.Empty;
			// Plain logs get the message and time. Other types also get the stack trace on the
			// following lines, each indented by a tab.
			if( type == LogType.Log)
			{
				text = string.Format( "{0}: {1} at {2}\n\n", type, logString, DateTime.Now.TimeOfDay );
			}
			else
			{
				text = string.Format( "{0}: {1} at {3}\n\t{2}\n", type, logString, stackTrace.Replace("\n", "\n\t"), DateTime.Now.TimeOfDay );
			}

			AppendText( text );
		}
		
		public void OnLevelWasLoaded ( int level)
		{
		}

		public void Update ()
		{
		}

		public void OnApplicationQuit ()
		{
		}

		/// <summary>
		/// Any I/O exception is discarded, so logging never throws back into Unity's log callback.
		/// </summary>
		private void AppendText( string text )
		{
			try
			{
				System.IO.File.AppendAllText( fileName, text );
			}
			catch (Exception)
			{
			}
		}
		#endregion
	}

	#endregion

	#region FieldNSLog

	/// <summary>
	/// Each Unity hook below is forwarded to every entry, in list order.
	/// </summary>
	List<Logger> mLogger = new List<Logger>();
	#endregion

	#region Init Method

	void InitLoggers()
	{
		// remove the on-screen display
		Destroy( gameObject.GetComponent<GUIText>() );
		Destroy( GameObject.Find("LogConsoleShadow") );
		Destroy( GameObject.Find("LogStats") );
		Destroy( GameObject.Find("LogStatsShadow") );
	}
	#endregion

	#region UnityOverride

	void Awake()
	{
		mLogger.Add( new FileLogger() );
	}

	void Start()
	{
		InitLoggers();

		// With no loggers, the whole object is removed and no callback is registered.
		if( mLogger.Count == 0)
		{
			// nothing to log :(
			Destroy( gameObject );
			return;
		}

		Application.RegisterLogCallback( HandleLog );
	}

	void HandleLog ( string logString, string stackTrace, LogType type )
	{
		foreach(Logger v in mLogger)
		{
			v.HandleLog(logString, stackTrace, type );
		}
	}

	public void OnLevelWasLoaded ( int level)
	{
		foreach(Logger v in mLogger)
		{
			v.OnLevelWasLoaded( level );
		}
	}

	void Update ()
	{
		foreach(Logger v in mLogger)
		{
			v.Update ();
		}
	}

	void OnApplicationQuit ()
	{
		foreach(Logger v in mLogger)
		{
			v.OnApplicationQuit ();
		}
	}
	#endregion

	#region Texture Memory

	/// <summary>
	/// Sums an estimate, in bytes, of the textures in use.
	/// </summary>
	static int GetTextureMemory ()
	{
		// find all textures
		UnityEngine.Object[] textures = FindObjectsOfType( typeof(Renderer) );
		// The sets make a texture shared by several materials count only once.
		HashSet<Texture2D> activeTextures = new HashSet<Texture2D>();
		HashSet<RenderTexture> activeRenderTextures = new HashSet<RenderTexture>();
		int textureMemory = 0;
		foreach( UnityEngine.Object obj in textures )
		{
			Renderer renderer = obj as Renderer;

			// disabled objects are neither rendered, nor their textures consume VRAM
			if( ! renderer.enabled )
				continue;

			foreach( Material mat in renderer.materials )
			{
				// Only the _MainTex slot is read; other texture properties are not counted.
				if( ! mat.HasProperty( "_MainTex" ) )
					continue;

				Texture tmp = mat.GetTexture( "_MainTex" );
				Texture2D tex2d = tmp as Texture2D;
				RenderTexture rendTex = tmp as RenderTexture;
				if( tex2d != null )
					activeTextures.Add(tex2d);
				if( rendTex != null )
					activeRenderTextures.Add( rendTex );
			}
		}

		foreach( Texture2D texture in activeTextures )
		{
			int numPixels = texture.width * texture.height;
			// Bits are rounded up to whole bytes: a 256x256 DXT1 texture gives (65536*4+7)/8 =
			// 32768 bytes.
			int bytes = (numPixels * GetBitsPerPixel( texture.format ) + 7) / 8;
			textureMemory += bytes;
		}

		foreach( RenderTexture texture in activeRenderTextures )
		{
			int numPixels = texture.width * texture.height;
			int bytes = (numPixels * GetBitsPerPixel( texture.format ) + 7) / 8;
			textureMemory += bytes;
		}

		// API doesn't expose mip maps size, add by approximation 33.4% - http://en.wikipedia.org/wiki/Mipmap
		textureMemory += textureMemory / 3;

		// The mip addition uses integer division, so 32768 becomes 32768 + 10922 = 43690.
		return textureMemory;
	}

	/// <summary>
	/// Unhandled render texture formats log an error and count as 0 bits, adding nothing to the
	/// total.
	/// </summary>
	static int GetBitsPerPixel( RenderTextureFormat format )
	{
		switch( format )
		{
		case RenderTextureFormat.ARGB32:
			return 32;
		case RenderTextureFormat.ARGBHalf:
			return 64;
		case RenderTextureFormat.Depth:
			Debug.LogError("Can't handle Depth render texture");
			return 0;
		default:
			Debug.LogError( "Unknown texture format: " + format );
			return 0;
		}
	}

	/// <summary>
	/// Compressed formats use their average rate per pixel; unknown formats log an error and return
	/// 0.
	/// </summary>
	static int GetBitsPerPixel( TextureFormat format )
	{
		switch (format)
		{
			case TextureFormat.Alpha8: //	 Alpha-only texture format, 8 bit integer
			return 8;
			case TextureFormat.ARGB4444: //	 A 16 bits/pixel texture format. Texture stores color with an alpha channel.
			return 16;
			case TextureFormat.RGB24:	// A color texture format, 8 bits per channel.
			return 24;
			case TextureFormat.RGBA32:	//Color with alpha texture format, 8 bits per channel.
			case TextureFormat.ARGB32:	//Color with alpha texture format, 8 bits per channel.
			return 32;	
			case TextureFormat.RGB565:	// 16 bit (565) color texture format
			return 16;
			case TextureFormat.DXT1: //Compressed color texture format.
			return 4;
			case TextureFormat.DXT5:  //Compressed color with alpha channel texture format.
			return 8;
			case TextureFormat.PVRTC_RGB2: //PowerVR (iOS) 2 bits/pixel compressed color texture format.
			case TextureFormat.PVRTC_RGBA2:	//PowerVR (iOS) 2 bits/pixel compressed with alpha channel texture format.
			return 2;
			case TextureFormat.PVRTC_RGB4: //PowerVR (iOS) 4 bits/pixel compressed color texture format.
			case TextureFormat.PVRTC_RGBA4: //PowerVR (iOS) 4 bits/pixel compressed with alpha channel texture format.
			return 4;
			case TextureFormat.ETC_RGB4: //ETC (GL ES) 4 bits/pixel compressed RGB texture format.
			return 4;
			default: Debug.LogError( "Unknown texture format: " + format );
			return 0;
		}
	}
	#endregion
}
