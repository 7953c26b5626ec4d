/*
 * Builds the pause menu when its object starts. It creates four buttons whose action strings are
 * the names of PauseButtonItem values 0 to 3 and whose captions come from localized keys. The
 * buttons are laid out in a column and parented under this object, above a translucent full-screen
 * background sprite. PauseManager calls FreeButton to release the sprite and buttons before
 * destroying the object.
 */
using UnityEngine;

public class PauseMenuGUI : MonoBehaviour
{
	private Button[] mPauseButtonArray;

	private string[] mPauseButtonActionArray;

	private string[] mPauseButtonTextArray;

	private Sprite mBackgroundSprite;

	private void Start()
	{
		this.mPauseButtonArray = new Button[4];
		this.InitPauseButtonActionArray();
		this.InitPauseButtonTextArray();
		for (int i = 0; i < 4; i++)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
			gameObject.AddComponent<InGamePauseMenuScript>();
			this.mPauseButtonArray[i] = gameObject.GetComponent<Button>();
			// Index i picks both the action name and the caption key, so the two arrays must stay
			// aligned by position.
			this.mPauseButtonArray[i].Init("button_up", "button_down", "button_over", "button_up", PauseMenuGUI.GetButtonPosition(i), this.mPauseButtonActionArray[i], 0, true, false, false, string.Empty, string.Empty, PauseMenuGUI.CreateTextLabelForButton());
			this.mPauseButtonArray[i].textLabel.Text = LocalizationManager.GetInstance().GetLocalizedText(this.mPauseButtonTextArray[i]).str;
			this.mPauseButtonArray[i].transform.parent = base.gameObject.transform;
		}
		this.CreateBackgroundFilter();
	}

	private void CreateBackgroundFilter()
	{
		this.mBackgroundSprite = SpriteSet.InstanciateSprite("PauseMenuBackground");
		this.mBackgroundSprite.SetSizeXY(1024f, 1024f);
		this.mBackgroundSprite.SetCenterPosition(512f, 512f);
		this.mBackgroundSprite.SetZ(-660f);
		this.mBackgroundSprite.hidden = false;
		this.mBackgroundSprite.SetDrawLayer(0);
		// The low alpha tints the frozen scene rather than hiding it.
		this.mBackgroundSprite.SetColor(new Color(1f, 1f, 1f, 0.36078432f));
	}

	private void InitPauseButtonTextArray()
	{
		this.mPauseButtonTextArray = new string[4];
		this.mPauseButtonTextArray[0] = "RESUME";
		this.mPauseButtonTextArray[1] = "RESTART";
		// Keys are set by index, not in order, so slot 2 pairs with PauseButtonItem value 2 and
		// slot 3 with value 3.
		this.mPauseButtonTextArray[3] = "MAIN_MENU";
		this.mPauseButtonTextArray[2] = "WORLD_MAP";
	}

	private static Button.TextLabel CreateTextLabelForButton()
	{
		return new Button.TextLabel
		{
			characterSize = 28,
			color = new Color(0.5686275f, 0.0627451f, 0.0627451f),
			font = AssetLoader.Load<Font>("GUI/LithosPro-Black"),
			material = AssetLoader.Load<Material>("GUI/RedLithosFontBlackPauseMenu"),
			position = new Vector2(0f, 0f),
			pressedPositionScale = 0.9f,
			pressedScale = 0.9f,
			textFromLocal = false
		};
	}

	private void InitPauseButtonActionArray()
	{
		this.mPauseButtonActionArray = new string[4];
		for (int i = 0; i < 4; i++)
		{
			this.mPauseButtonActionArray[i] = ((PauseButtonItem)i).ToString();
		}
	}

	private static Vector2 GetButtonPosition(int i)
	{
		Vector2 result = Vector2.zero;
		Vector2 vec = Vector2.zero;
		// Worked example: with four buttons the even branch adds 22. So x is 512-125=387, and y is
		// 384+100*(i-2)+22, giving 206, 306, 406 and 506 for i from 0 to 3.
		result = new Vector2(512f, 384f);
		int buttonCount = 4;
		if (buttonCount % 2 == 1)
		{
			vec = new Vector2(0f, -28f);
		}
		else
		{
			vec = new Vector2(0f, 22f);
		}
		int slotOffset = -(2 - i);
		result += new Vector2(-125f + vec.x, 100 * slotOffset + vec.y);
		return result;
	}

	public void FreeButton()
	{
		this.mBackgroundSprite.FreeSprite();
		this.mBackgroundSprite = null;
		for (int i = 0; i < 4; i++)
		{
			this.mPauseButtonArray[i].FreeButton();
		}
	}
}
