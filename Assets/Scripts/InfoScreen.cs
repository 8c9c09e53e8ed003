/*
 * Generic info popup whose text and optional single button are chosen by ScreenLayout.
 * SetupPopupLayout calls Init, which hides both buttons and sets the text, then may show one
 * button with ActivateButton or ActivateFacebookButton. Each button gets a string callback
 * matching one of the public methods below. Buttons are hidden by moving them far below the popup.
 * While the popup is active it listens for Android prompt events, which finish the newsletter
 * flow. GotoMarketScreen holds the switch to BuyNowScreen until the popup's scale-down finishes.
 */
using UnityEngine;
using System.Text.RegularExpressions;


public class InfoScreen:PopupBase
{
	
	public TextMesh infoText;
	public GameObject genericButton;
	public GameObject facebookButton;
    /// <summary>
    /// Set by GotoMarketScreen and consumed in ScaleDownCompleted after the popup has closed.
    /// </summary>
    private bool mNeedToSwitchToMarket = false;

	public override void Start()
	{
		base.Start();

		ShowButton(false);
		ShowFacebookButton(false);

		mScreenName = "InfoScreen";
	}
	
	void Update()
	{
		// Escape closes the popup only while it has focus and loading has completed.
		if(Input.GetKeyDown(KeyCode.Escape) && ScreenManager.Instance.HaveFocus("InfoScreen") && ScreenManager.Instance.isLoadingCompleted)
		{
			HideDialog();
		}
		
	}
	
	public override void OnActivate()
	{
		base.OnActivate();
		// Handlers are added on activate and removed on deactivate, so prompt results reach only
		// the active popup and a second activation does not add a duplicate.
		EtceteraAndroidManager.promptFinishedWithTextEvent += promptFinishedWithTextEvent;
		EtceteraAndroidManager.promptCancelledEvent += promptCancelledEvent;
	}

	public override void OnDeactivate()
	{
		base.OnDeactivate();
		EtceteraAndroidManager.promptFinishedWithTextEvent -= promptFinishedWithTextEvent;
		EtceteraAndroidManager.promptCancelledEvent -= promptCancelledEvent;
	}

	public override void SetupPopupLayout(string text)
	{
		base.SetupPopupLayout(text);
		Init(text);
	}

	public override void SetupPopupLayout(ScreenLayout layout)
	{
		base.SetupPopupLayout(layout);
		// Every case calls Init first, because Init hides both buttons; a button activated
		// afterwards is the only one shown.
		switch(layout)
		{
            case ScreenLayout.InfoLogin:
			    // The login text differs depending on whether Facebook login has already been
			    // unlocked.
			    if(Profile.Instance.GetFacebookLoginUnlocked())
                    Init(Tags.Text.T_FACEBOOK_LOGIN);
			    else
                    Init(Tags.Text.T_FACEBOOK_FIRST_LOGIN);
			    ActivateFacebookButton("FacebookLogin");
			    break;
            case ScreenLayout.InfoLogout:
			    Init(Tags.Text.T_FACEBOOK_LOGOUT);
			    ActivateButton(Tags.Text.T_LOG_OUT, "FacebookLogout");
			    break;
			case ScreenLayout.InfoFacebookPost:
                Init(Tags.Text.T_FACEBOOK_CHAPTER_POST_MSG);
                ActivateButton(Tags.Text.T_POST, "ChapterFacebookPost");
                break;
            case ScreenLayout.InfoLoginForPost:
                Init(Tags.Text.T_FACEBOOK_POST);
                ActivateButton(Tags.Text.T_POST, "FacebookLogin");
                break;
			case ScreenLayout.InfoFacebookPostExpert:
                Init(Tags.Text.T_INFO_FACEBOOK_POST_EXPERT);
                ActivateButton(Tags.Text.T_POST, "ChapterFacebookPost");
                break;
            case ScreenLayout.InfoLoginForPostExpert:
                Init(Tags.Text.T_INFO_FACEBOOK_POST_EXPERT);
                ActivateButton(Tags.Text.T_POST, "FacebookLogin");
                break;
			case ScreenLayout.InfoBuyChapter:
				Init(Tags.Text.T_BUY_CHAPTER_MESSAGE);
				ActivateButton(Tags.Text.T_BUY_IT_NOW, "GotoMarketScreen");
				break;
            case ScreenLayout.InfoUnlockExpertMode:
                Init(Tags.Text.T_UNLOCK_MSG_EXPERT_MODE);
                ActivateButton(Tags.Text.T_BUY_IT_NOW, "BuyPackage", "fenterastore.gobber.gameunlock");
                break;
			case ScreenLayout.InfoSubscribeEmail:
			    Init(Tags.Text.T_NEWSLETTER_TEXT);
			    ActivateButton(Tags.Text.T_SUBSCRIBE_NEWSLETTER, "SubscribeNewsletter");
			    break;
			case ScreenLayout.InfoAlreadySubscribed:
				Init(Tags.Text.T_NEWSLETTER_ALREADY_SUBSCRIBED);
				break;
			case ScreenLayout.InfoNoNetwork:
				Init(Tags.Text.T_NO_NETWORK);
				break;
            case ScreenLayout.InfoNewPricePolicy:
                // "$$" in the localized text is replaced with the full game price.
                Init(TagManager.instance.Get(Tags.Text.T_NEW_PRICE_POLICY).Replace("$$", MainScreen.FullgamePrice));
                ActivateButton(Tags.Text.T_BUY_IT_NOW, "BuyPackage", "fenterastore.gobber.gameunlock");
                break;
			case ScreenLayout.InfoUnlockBonusChapter:
				Init(Tags.Text.T_BONUS_CHAPTER_UNLOCK_INFO);
				break;
			case ScreenLayout.InfoUnlockChapter1:
				Init(Tags.Text.T_CHAPTER1_UNLOCK_INFO);
				break;
			case ScreenLayout.InfoUnlockChapter2:
				Init(Tags.Text.T_CHAPTER2_UNLOCK_INFO);
				break;
			case ScreenLayout.InfoUnlockChapter3:
				Init(Tags.Text.T_CHAPTER3_UNLOCK_INFO);
				break;
			case ScreenLayout.InfoUnlockChapter4:
				Init(Tags.Text.T_CHAPTER4_UNLOCK_INFO);
				break;
			case ScreenLayout.InfoUnlockChapter5:
				Init(Tags.Text.T_CHAPTER5_UNLOCK_INFO);
				break;
			case ScreenLayout.InfoUnlockBonusLevel1:
				Init(Tags.Text.T_UNLOCK_MSG_LOGIN);
				break;
			case ScreenLayout.InfoUnlockBonusLevel2:
				Init(Tags.Text.T_UNLOCK_MSG_CHAPTER1);
				break;
			case ScreenLayout.InfoUnlockBonusLevel3:
				Init(Tags.Text.T_UNLOCK_MSG_CHAPTER2);
				break;
			case ScreenLayout.InfoUnlockBonusLevel4:
				Init(Tags.Text.T_UNLOCK_MSG_CHAPTER3);
				break;
			case ScreenLayout.InfoUnlockBonusLevel5:
				Init(Tags.Text.T_UNLOCK_MSG_CHAPTER4);
				break;
		}
	}

    public override void CloseClicked()
    {
        ParamsObject mParam = DataLoader.GetOrCreateParamObject();
        mParam.CurrentFacebookAction = FacebookWrapper.FacebookAction.None;

        base.CloseClicked();
    }

	public void Init(Tags.Text textTag)
	{
        Init(TagManager.instance.Get(textTag));
	}

    public void Init(string formatedText)
    {
        // Resets the popup to text-only: both buttons are hidden and the text sits at y 0.
        ShowButton(false);
        ShowFacebookButton(false);
        infoText.text = formatedText;
    }

	/// <summary>
	/// Call this after Init. The parameter carries the argument for callbacks that take one, such
	/// as BuyPackage.
	/// </summary>
	public void ActivateButton(Tags.Text textTag, string callback, string callbackParameter)
	{
		ShowButton(true);
		SpriteButton button = genericButton.GetComponent<SpriteButton>();
		button.LocilizedText = textTag;
		button.Callback = callback;
        button.CallbackParameter = callbackParameter;
		button.UpdateText();
	}

	public void ActivateButton(Tags.Text textTag, string callback)
	{
		// Callbacks without an argument get an empty parameter.
		ActivateButton(textTag, callback, string.Empty);
	}

	public void ActivateFacebookButton(string callback)
	{
		ShowFacebookButton(true);
		SpriteButton button = facebookButton.GetComponent<SpriteButton>();
		button.Callback = callback;
		// The Facebook button shows no label text.
		button.Text = string.Empty;
	}

	void ShowButton(bool show)
	{
        // Hidden means y -10000. Showing places the button at y -67 and lifts the text to y 40 to
        // make room. Both show methods move the text, so the last call decides its position.
        if (!show)
        {
            genericButton.transform.localPosition = new Vector3(0, -10000, -50f);
            infoText.GetComponent<TextMesh>().transform.localPosition = new Vector3(0, 0, -50f);
        }
        else
        {
            genericButton.transform.localPosition = new Vector3(0, -67, -50f);
            infoText.GetComponent<TextMesh>().transform.localPosition = new Vector3(0, 40, -50f);
        }
    }

	void ShowFacebookButton(bool show)
	{
		if(!show)
		{
			facebookButton.transform.localPosition = new Vector3(0, -10000, -50f);
			infoText.GetComponent<TextMesh>().transform.localPosition = new Vector3(0, 0, -50f);
		}
		else
		{
			facebookButton.transform.localPosition = new Vector3(0, -67, -50f);
			infoText.GetComponent<TextMesh>().transform.localPosition = new Vector3(0, 40, -50f);
		}
	}

	public void BuyPackage(string package)
	{
		// The modal closes before the purchase starts. In in-app test mode, the purchase is forced
		// to succeed.
		ScreenManager.Instance.HideModalScreen(true);
		if (ProjectConfig.IsInAppTestMode)
			StoreManager.Instance.PurchaseProduct(package, PurchaseType.ForceSuccessed);
		else
			StoreManager.Instance.PurchaseProduct(package, PurchaseType.Normal);
	}

	public void SubscribeNewsletter()
	{
		EtceteraAndroid.showAlertPrompt(TagManager.instance.Get(Tags.Text.T_NEWSLETTER), TagManager.instance.Get(Tags.Text.T_ENTER_EMAIL), string.Empty, string.Empty, TagManager.instance.Get(Tags.Text.T_OK), TagManager.instance.Get(Tags.Text.T_CANCEL));
	}

	public void promptFinishedWithTextEvent(string text)
	{
		// Accepts text shaped like an email address: a local part, then @, then either a bracketed
		// dotted-number literal or dotted labels ending in two or more letters. Anything else
		// shows an invalid-email toast. The dialog closes either way.
		string pattern = @"^(([^<>()[\]\\.,;:\s@\""]+(\.[^<>()[\]\\.,;:\s@\""]+)*)|(\"".+\""))@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\])|(([a-zA-Z\-0-9]+\.)+[a-zA-Z]{2,}))$";
        Regex regex = new Regex(pattern);
        if (regex.IsMatch(text))
        {
			MetricsManagerScript.RegisterNewsletter(text);
			Profile.Instance.SetNewsletterSubscription();
		}
		else EtceteraAndroid.showToast(TagManager.instance.Get(Tags.Text.T_INVALID_EMAIL), false);
		HideDialog();
	}

	public void promptCancelledEvent()
	{
		HideDialog();
	}

	public void GotoMarketScreen()
	{
		// Only flags the switch; it happens in ScaleDownCompleted once the hide finishes.
		mNeedToSwitchToMarket = true;
		HideDialog();
	}

	public void FacebookLogin()
	{
		//update current action
		ParamsObject myParams = DataLoader.GetOrCreateParamObject();
		// The requested action is stored in the shared params object before login starts;
		// CloseClicked resets it to None.
		myParams.CurrentFacebookAction = FacebookWrapper.FacebookAction.Login;
		
		FacebookWrapper.Init("YOUR_FACEBOOK_APP_ID");
		FacebookWrapper.LoginWithRequestedPermissions(new string[] { "publish_stream", "user_birthday" });
		HideDialog();
	}
	
	public void FacebookLogout()
	{
		FacebookWrapper.Logout();
		HideDialog();
	}

    public void ChapterFacebookPost()
    {
        ParamsObject myParams = DataLoader.GetOrCreateParamObject();
        FacebookWrapperEventListener.PostFacebookMessageAndReward(myParams);
        HideDialog();
    }
     
    public override void ScaleDownCompleted()
    {
        // The base completion runs first in both branches; after it, the queued switch to
        // BuyNowScreen is made and the flag cleared.
        if (mNeedToSwitchToMarket)
        {
            base.ScaleDownCompleted();
			ScreenManager.Instance.SwitchScreen("BuyNowScreen");
			mNeedToSwitchToMarket = false;
        }
        else
        {
            base.ScaleDownCompleted();
        }
    }
	
}
