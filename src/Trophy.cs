using UnityEngine;


/// <summary>
/// Trophy - this class represents collectable reward displayed on trophy room "map" (table)
/// Drop this script to every trophy mesh object. 
/// </summary>
public class Trophy : MonoBehaviour {

	/// <summary>
	/// Link to achievement. Trophy map in TrophyRoom is controlled via achievements. 
	/// If achievement is set, then trophy state (locked/unlocked/recently unlocked) will be
	/// obtained automatically from Save Game data.
	/// </summary>
	public Achievement achievement = Achievement.NonSpecified;
	
	public bool IsJustUnlocked = false;
	public bool IsUnlocked = false;
	
	void Start(){
		// State is read from the save data at start; IsJustUnlocked is not read from the save here
		// and must be set before Start runs.
		IsUnlocked = AchievementManager.IsAchievementUnlocked(achievement);
		if(IsJustUnlocked){
			gameObject.AddComponent<TrophyRotator>();
		}else{
			if(IsUnlocked){ //in case of lack of resources rotate trophy in code instead of animation
				// An already unlocked trophy is turned half a turn around local Y (PI radians) to
				// show it as unlocked without playing an animation.
				gameObject.transform.RotateAroundLocal(new Vector3(0,1,0), Mathf.PI);
			}
		}
		// Keeps the material the trophy started with so OnButtonUnselected can restore it after
		// the selection material is applied.
		defaultMat = gameObject.renderer.sharedMaterial;
	}
	
	void OnButtonSelected(){
		const string matName = "Materials/tablet_map_selected";
		
		AudioManager.PlaySFX("03_GUI_button_click");
		
		GameObject gObj01 = GameObject.Find("BottomTextTitle");
		StringSizePair str01 = LocalizationManager.GetInstance().GetLocalizedText("Title_"+achievement.ToString());
		gObj01.GetComponent<TextLabel>().characterSize = str01.fontSize;
		gObj01.GetComponent<TextLabel>().Text = str01.str;
		
		TextLabel bText = GameObject.Find("BottomText").GetComponent<TextLabel>();
		int[] progress = AchievementManager.AchievementProgress(achievement);
		if(IsUnlocked){
			StringSizePair str02 = LocalizationManager.GetInstance().GetLocalizedText("UnlockedBody_"+achievement.ToString());
			bText.characterSize = str02.fontSize;
			// Localized text is expected to use {0} for current progress and {1} for the target.
			bText.Text = string.Format(str02.str, progress[0], progress[1]);
		}else{
			StringSizePair str03 = LocalizationManager.GetInstance().GetLocalizedText("LockedBody_"+achievement.ToString());
			bText.characterSize = str03.fontSize;
			bText.Text = string.Format(str03.str, progress[0], progress[1]);
		}
		
		gameObject.renderer.sharedMaterial = AssetLoader.Load<Material>(matName);
	}

	void OnButtonUnselected(){
		gameObject.renderer.sharedMaterial = defaultMat;
	}

	private Material defaultMat;
	
}
