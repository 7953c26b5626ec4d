/*
 * Holds build-wide switches that the rest of the game reads. Most are compile-time constants or
 * static readonly flags fixed at startup, and a few are mutable statics for scenario and debug
 * display. Nested classes group the level-design, locale and in-progress feature flags. Some
 * values are derived: the splash screen is skipped in the level editor or when running inside the
 * Unity editor, and scenarios count as disabled whenever the level-editor flag is on, whatever the
 * setter stored.
 */
using System;
using UnityEngine;

public static class ConfigSwitcher
{
	public class LevelDesign
	{
		public const bool IsLoadRemote = false;
		
		public const bool ExtraLevels = false;
		
		public static readonly bool IsLevelEditor = false;
		
		public static readonly bool IsLevelBalancingLog;
	}
	
	public const string GameSavePathSuffix = "";
	
	public const bool OverlayCheckerPattern = false;
	public const bool OverlayDebug = false;
	
	public const bool RecordAssetPreload = false;
	
	public const bool DisableAssetPreload = true;
	public const bool ForceResourceUnload = false;
	
	public const bool UseIOSCamera = false;
	
	public const int MaxLevel = 40;
		
	public static readonly bool IsCheatEnabled = false;
	
	public static readonly bool IsPellaRaReviewBuild = false;
	
	private static bool _IsScenarioDisabled = false;
	
	public static readonly bool IsCinematicDisabled = false;
			
	public static readonly bool IsSerializationDisabled = false;
	
	public static readonly float TimeScale = 1.0f;
	
	/// <summary>
	/// Evaluated once when the class is first initialized, since IsUnityEditor reads
	/// Application.platform at that moment.
	/// </summary>
	public static readonly bool IsSplashScreenDisabled = LevelDesign.IsLevelEditor || IsUnityEditor;
	
	public static readonly bool IsSoundsDisabled = false;
	
	public class Locale
	{
		[Flags]
		public enum Language
		{
			/// <summary>
			/// Each language has its own bit, so several can be combined into a set, as
			/// SupportedLanguage does.
			/// </summary>
			English = 1 << 0,
            French = 1 << 1,
            Italian = 1 << 2,
            German = 1 << 3,
            Spanish = 1 << 4
		};
		
		public enum SelectionType
		{
			DefaultOSLanguage	= 0,
			DefaultEnglish		= 1,
			DefaultFrench		= 2,
			DefaultItalian		= 3,
            DefaultGerman       = 4,
            DefaultSpanish      = 5
		};
		
		private const bool canChangeLanguage = false;
		
		public const Language SupportedLanguage = Language.English | Language.French;
		
		private const SelectionType defaultLanguage = SelectionType.DefaultEnglish;
		
		public static bool CanChangeLanguage
		{
			get
			{
				return canChangeLanguage;
			}
		}
				
		public static SelectionType DefaultLanguage
		{
			get
			{
				return SelectionType.DefaultEnglish;
			}
		}
		
		public static bool IsLanguageSupported(Language language)
		{
			// A value passes only if every flag in it is supported: English|French passes, but
			// English|German fails because German is not in SupportedLanguage.
			return ((Language)SupportedLanguage & language) == language;
		}
	}
	public class WIP
	{
		public static readonly bool IsFacebookDisabled = true;
		public static readonly bool IsStoreKitRunningInSandBox = true;
        public static readonly bool IsAppPurchaseDisabled = true;
		public static readonly bool IsNewWorkFlowDisabled = true;
	}
	
	public enum FullScreenStrategyType
	{
		Windowed = 0,
		ChangeResolution = 1,
		Stretch = 2,
		FullScreenCenter = 3,
		/// <summary>
		/// Default aliases Stretch, so both names share the value 2.
		/// </summary>
		Default = Stretch
	}
	
	public const FullScreenStrategyType FullScreenStrategy = FullScreenStrategyType.Default;

	public static bool IsUnityEditor
	{
		get
		{
			return (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor);
		}
	}
	
	public static bool IsScenarioDisabled
	{
		get
		{
			// Reads as true whenever the level-editor flag is set, so assigning false has no
			// visible effect there.
			return LevelDesign.IsLevelEditor || _IsScenarioDisabled;
		}
		
		set
		{
			_IsScenarioDisabled = value;
		}
	}

	
	public static bool _isDisplayBuildingColliderBox = false;
	public static bool isDisplayBuildingColliderBox
	{
		get
		{
			return _isDisplayBuildingColliderBox;
		}
		
		set
		{
			_isDisplayBuildingColliderBox = value;
		}
	}
	
	public static bool _simulate_iPhoneScreenSpace = false;
	public static bool simulate_iPhoneScreenSpace
	{
		get
		{
			return _simulate_iPhoneScreenSpace;
		}
		
		set
		{
			_simulate_iPhoneScreenSpace = value;
		}
	}
}
