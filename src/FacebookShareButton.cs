/// <summary>
/// Button used in TrophyRoom (in tablet window) enabling posting achievement update on user
/// friend list.
/// </summary>
public class FacebookShareButton : UnityEngine.MonoBehaviour {
	Trophy trophy;

	private void OnButtonClicked()
	{
		// Stays null until an unlocked trophy is selected, so clicking with nothing valid selected
		// does nothing.
		if(trophy != null){
			UnityEngine.GameObject gObj = UnityEngine.GameObject.Find("TrophyRoomManager");
			TrophyRoomManager trophyManager = gObj.GetComponent<TrophyRoomManager>();
			trophyManager.PostAchievementOnFacebook( trophy.achievement );
		}
	}
	
	void RadioButtonIsSelected(object obj)
	{
		RadioButtonGeneric rb = obj as RadioButtonGeneric;
		// The share button is shown only for an unlocked trophy; any other selection clears the
		// target and hides it.
		if(rb && rb.GetComponent<Trophy>() != null){
			Trophy trB = rb.GetComponent<Trophy>();
			if(trB.IsUnlocked){
				trophy = trB;
				GetComponent<Button>().SetVisible(true);
			}else{
				trophy = null;
				GetComponent<Button>().SetVisible(false);
			}
		}else{
			trophy = null;
			GetComponent<Button>().SetVisible(false);
		}
	}
}
