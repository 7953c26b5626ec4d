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
		
		GameObject titleObject = GameObject.Find("BottomTextTitle");
		StringSizePair title = LocalizationManager.GetInstance().GetLocalizedText("Title_"+achievement.ToString());
		titleObject.GetComponent<TextLabel>().characterSize = title.fontSize;
		titleObject.GetComponent<TextLabel>().Text = title.str;
		
		TextLabel bText = GameObject.Find("BottomText").GetComponent<TextLabel>();
		int[] progress = AchievementManager.AchievementProgress(achievement);
		if(IsUnlocked){
			StringSizePair unlockedBody = LocalizationManager.GetInstance().GetLocalizedText("UnlockedBody_"+achievement.ToString());
			bText.characterSize = unlockedBody.fontSize;
			// Localized text is expected to use {0} for current progress and {1} for the target.
			bText.Text = string.Format(unlockedBody.str, progress[0], progress[1]);
		}else{
			StringSizePair lockedBody = LocalizationManager.GetInstance().GetLocalizedText("LockedBody_"+achievement.ToString());
			bText.characterSize = lockedBody.fontSize;
			bText.Text = string.Format(lockedBody.str, progress[0], progress[1]);
		}
		
		gameObject.renderer.sharedMaterial = AssetLoader.Load<Material>(matName);
	}

	void OnButtonUnselected(){
		gameObject.renderer.sharedMaterial = defaultMat;
	}

	private Material defaultMat;
	
}
