/*
 * Popup that shows a reward's title and text, looked up through TagManager, for the ScreenLayout a
 * caller passes to SetupPopupLayout, and optionally one image from imageArray. OnActivate hides
 * every image, so an image switched on before activation is hidden again. SetupPopupLayout
 * therefore has to follow activation for the expert-mode image to stay visible.
 */
using UnityEngine;

public class RewardScreen : PopupBase 
{
	public GameObject[] imageArray;
	
	public TextMesh rewardTitle;
	public TextMesh rewardTexte;
	
	public override void Start()
	{
		base.Start();
		mScreenName = "RewardScreen";
	}
	
	public override void OnActivate()
	{
		base.OnActivate();
		foreach(var obj in imageArray)
		{
			// Deactivates each image together with its children.
			obj.SetActiveRecursively(false);
		}
	}
	
	public override void SetupPopupLayout(ScreenLayout layout)
	{
		base.SetupPopupLayout(layout);
		
		// Layouts not listed here, such as the Info values or the Facebook post bonus and tutorial
		// ones, fall to default and leave the previous texts in place.
		switch(layout)
		{
			case ScreenLayout.RewardFacebookFirstLogin:
			{
				Init(Tags.Text.T_REWARD_FACEBOOK_LOGIN_TITLE,
					 Tags.Text.T_REWARD_FACEBOOK_LOGIN_TEXTE);
			}
			break;
			
			case ScreenLayout.RewardFacebookPostChapter1:
			{
				Init(Tags.Text.T_REWARD_POST_TITLE,
					 Tags.Text.T_REWARD_POST_CHAPTER1);
			}
			break;
			
			case ScreenLayout.RewardFacebookPostChapter2:
			{
				Init(Tags.Text.T_REWARD_POST_TITLE,
					 Tags.Text.T_REWARD_POST_CHAPTER2);
			}
			break;
			
			case ScreenLayout.RewardFacebookPostChapter3:
			{
				Init(Tags.Text.T_REWARD_POST_TITLE,
					 Tags.Text.T_REWARD_POST_CHAPTER3);
			}
			break;
			
			case ScreenLayout.RewardFacebookPostChapter4:
			{
				Init(Tags.Text.T_REWARD_POST_TITLE,
					 Tags.Text.T_REWARD_POST_CHAPTER4);
			}
			break;
			
			case ScreenLayout.RewardFacebookPostChapter5:
			{
				Init(Tags.Text.T_REWARD_POST_TITLE,
					 Tags.Text.T_REWARD_POST_CHAPTER5);
			}
			break;
						
			case ScreenLayout.RewardUnlockExpertMode:
			{
				Init(Tags.Text.T_REWARD_EXPERT_MODE_TITLE,
					 Tags.Text.T_REWARD_EXPERT_MODE_TEXTE);
				
				ActivateImage("RewardExpertMode");
			}
			break;
			
			
			// Bonus, tutorial and chapter 1 unlocks all show the chapter 1 text.
			case ScreenLayout.RewardUnlockBonus:
			case ScreenLayout.RewardUnlockTutorial:
			case ScreenLayout.RewardUnlockChapter1:
			{
				Init(Tags.Text.T_REWARD_TITLE_CHAPTER,
					 Tags.Text.T_REWARD_TEXTE_CHAPTER1);
			}
			break;

			case ScreenLayout.RewardUnlockChapter2:
			{
				Init(Tags.Text.T_REWARD_TITLE_CHAPTER,
					 Tags.Text.T_REWARD_TEXTE_CHAPTER2);
			}
			break;
			
		    case ScreenLayout.RewardUnlockChapter3:
			{
				Init(Tags.Text.T_REWARD_TITLE_CHAPTER,
					 Tags.Text.T_REWARD_TEXTE_CHAPTER3);
			}
			break;
			
			case ScreenLayout.RewardUnlockChapter4:
			{
				Init(Tags.Text.T_REWARD_TITLE_CHAPTER,
					 Tags.Text.T_REWARD_TEXTE_CHAPTER4);
			}
			break;
			
			case ScreenLayout.RewardUnlockChapter5:
			{
				Init(Tags.Text.T_REWARD_TITLE_CHAPTER,
					 Tags.Text.T_REWARD_TEXTE_CHAPTER5);
			}
			break;
			
			
			default:
			{
				UnityEngine.Debug.Log("REWARD SCREEN : No screen layout match the one specified");
			}
			break;
			
		}
		
		
	}
	
	public void Init(Tags.Text titleTag, Tags.Text textTag)
	{
		rewardTitle.text = TagManager.instance.Get(titleTag);
		rewardTexte.text = TagManager.instance.Get(textTag);
	}
	
	public void ActivateImage(string imageObjectName)
	{
		foreach(var obj in imageArray)
		{
			// Matches the exact GameObject name and stops at the first hit; an unknown name
			// changes nothing.
			if(imageObjectName == obj.name)
			{
				obj.SetActiveRecursively(true);
				return;
			}
		}
	}
}
