/*
 * Drives the settings panel. On wake it blanks the labels and chooses which buttons are visible
 * from the game mode, development mode and the phone platform. Then, once per interval while the
 * game is ready, it refreshes the cloud-save button, the game-time label and the retirement
 * figures. Button handlers stack other dialogs, start a cloud save, reset the user, or handle
 * platform game-service sign-in and sign-out. The saving flag links the save click, its completion
 * callback and the periodic refresh. The dialog also listens for dialog grid index changes from
 * Awake until OnDestroy.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Alvedex;

public class MoreDialog : BaseDialog
{
	/// <summary>
	/// Each constant is the minimum gap in realtimeSinceStartup between two refreshes of its group.
	/// Both timestamps start at zero, so the first ready frame refreshes as soon as startup time
	/// passes this value.
	/// </summary>
	private const float CLOUD_SAVE_UPDATE_INTERVAL = 1.0f;
	private const float RETIREMENT_UPDATE_INTERVAL = 1.0f;

	[SerializeField] private Text m_prestigeCount = null;
	[SerializeField] private Text m_prestigeBonus = null;
	[SerializeField] private Text m_prestigePerBonus = null;
	[SerializeField] private Text m_retireBonus = null;
	[SerializeField] private Button m_retireButton = null;
	[SerializeField] private Button m_trophiesButton = null;
	[SerializeField] private Button m_eventAchievementsButton = null;
	[SerializeField] private Button m_cloudSaveButton = null;
	[SerializeField] private Text m_cloudSaveText = null;
	[SerializeField] private Button m_kongregateButton = null;
	[SerializeField] private Button m_gameStatsButton = null;
	[SerializeField] private Text m_gameTimeText = null;
	[SerializeField] private Button m_resetGameButton = null;
	[SerializeField] private Button m_iosGameCenterButton = null;
	[SerializeField] private Button m_googleGameCenterButton = null;
	[SerializeField] private Button m_gameCenterAchievementsButton = null;

	public float lastCloudSaveUpdateTime { get; private set; }
	public float lastRetirementUpdateTime { get; private set; }
	public bool saving { get; private set; }

	protected override void Awake()
	{
		base.Awake();

		// The labels are blanked until the first retirement refresh fills them, so the text stored
		// in the scene never shows.
		if (m_prestigeCount)
		{
			m_prestigeCount.text = string.Empty;
		}

		if (m_prestigeBonus)
		{
			m_prestigeBonus.text = string.Empty;
		}

		if (m_prestigePerBonus)
		{
			m_prestigePerBonus.text = string.Empty;
		}

		if (m_retireBonus)
		{
			m_retireBonus.text = string.Empty;
		}

		if (m_trophiesButton)
		{
			m_trophiesButton.gameObject.SetActive(GameManager.instance.gameMode == GameMode.Default);
		}

		if (m_eventAchievementsButton)
		{
			m_eventAchievementsButton.gameObject.SetActive(GameManager.instance.gameMode == GameMode.UserEvent);
		}

		if (m_kongregateButton)
		{
			m_kongregateButton.gameObject.SetActive(KongregateManager.instance.IsKButtonVisible());
		}

		if (m_cloudSaveText)
		{
			m_cloudSaveText.text = string.Empty;
		}

		if (m_gameStatsButton)
		{
			m_gameStatsButton.gameObject.SetActive(EnvironmentManager.instance.developmentMode);
		}

		if (m_resetGameButton)
		{
			m_resetGameButton.gameObject.SetActive(EnvironmentManager.instance.developmentMode);
		}

		// Off phone, all three game-service buttons are hidden. On Android the Google button
		// shows, and the achievements button shows only while signed in. On iPhone only the iOS
		// button can show, and only while not signed in.
		if (PlatformUtil.isAndroid == false && PlatformUtil.isIPhone == false)
		{
			// OSX Editor:
			// Hide all Game Center buttons
			if (m_iosGameCenterButton != null && m_googleGameCenterButton != null)
			{
				m_iosGameCenterButton.gameObject.SetActive(false);
				m_googleGameCenterButton.gameObject.SetActive(false);
				m_gameCenterAchievementsButton.gameObject.SetActive(false);
			}
		}
		else
		{
            bool gcConnected = PlatformBindings.IsUserGCConnected();
            
            if (PlatformUtil.isAndroid)
			{
                // Android
                m_iosGameCenterButton.gameObject.SetActive(false);
                m_googleGameCenterButton.gameObject.SetActive(true);
                m_gameCenterAchievementsButton.gameObject.SetActive(gcConnected);
			}
			else if (PlatformUtil.isIPhone)
			{
                // iOS
                m_iosGameCenterButton.gameObject.SetActive(!gcConnected);
				m_googleGameCenterButton.gameObject.SetActive(false);
				m_gameCenterAchievementsButton.gameObject.SetActive(false);
            }
		}

        // Lets the dialog check sign-in again when the user swipes to it. OnDestroy removes the
        // handler so the grid stops calling a destroyed dialog.
        if (DialogGrid.instance && DialogGrid.instance.scrollRectSnap)
        {
            DialogGrid.instance.scrollRectSnap.onIndexChangedCallbacks += OnDialogGridIndexChanged;
        }
	}

	void Update()
	{
		// The refreshes read several managers, so they wait until GameManager reports ready.
		if (GameManager.IsReady())
		{
			float currTime = Time.realtimeSinceStartup;

			if (currTime > (lastCloudSaveUpdateTime + CLOUD_SAVE_UPDATE_INTERVAL))
			{
				RefreshCloudSaveButton();
				RefreshGameStatsButton();
				lastCloudSaveUpdateTime = currTime;
			}

			if (currTime > (lastRetirementUpdateTime + RETIREMENT_UPDATE_INTERVAL))
			{
				RefreshRetirementContainer();
				lastRetirementUpdateTime = currTime;
			}
		}
	}

	// RetirementContainer
	private void RefreshRetirementContainer()
	{
		// The total bonus is prestigeCount times bonusPercent times 100, divided by the stat
		// denominator. For example, 50 prestige with a stat of 2 and a denominator of 100 gives
		// 50*2*100/100 = 100, and the per-prestige bonus is 100/50 = 2. The per-prestige value
		// stays zero when there is no prestige, which avoids dividing by zero.
		BigInteger bonusPercent = GameplayStatManager.instance.GetGameplayStatValue("investment_bonus_from_prestige_percent");

		BigInteger prestigeCount = ResourceManager.instance.GetResource("Prestige");
		BigInteger prestigeBonusTotal = (prestigeCount * bonusPercent) * 100 / GameManager.GetDefaultGameStatDenominator();
		BigInteger prestigeBonusPer = new BigInteger();
		if (prestigeCount > 0)
		{
			prestigeBonusPer = prestigeBonusTotal / prestigeCount;
		}

		BigInteger prestigeInBank = RetirementManager.instance.GetPrestigeInBank();
		BigInteger retireBonus = (prestigeInBank * bonusPercent) * 100 / GameManager.GetDefaultGameStatDenominator();

		bool retirementView = true;
		Dictionary<string, string> properties = new Dictionary<string, string>();

		// Retirement is offered only when the player already has prestige or the bank has reached
		// the red-dot minimum. The same flag sets whether the retire button can be pressed at the
		// end.
		if (prestigeCount == 0 && prestigeInBank < RetirementManager.instance.GetPrestigeRedDotMinium())
		{
			retirementView = false;
		}

		// Prestige Count
		if (m_prestigeCount != null)
		{
			properties.Clear();
			properties.Add("prestige", prestigeCount.Abbreviate());
			m_prestigeCount.text = LocalizationManager.instance.GetText("PrestigeCount", properties).ToUpper();
		}

		// Prestige Bonus
		if (m_prestigeBonus != null)
		{
			properties.Clear();
			properties.Add("bonus", prestigeBonusTotal.Abbreviate());
			m_prestigeBonus.text = LocalizationManager.instance.GetText("PrestigeBonus", properties).ToUpper();
		}

		// Prestige Per Bonus
		if (m_prestigePerBonus != null)
		{
			properties.Clear();
			properties.Add("bonus", prestigeBonusPer.Abbreviate());
			m_prestigePerBonus.text = LocalizationManager.instance.GetText("PrestigePerBonus", properties).ToUpper();
		}

		// Retire Bonus
		if (m_retireBonus != null)
		{
			properties.Clear();
			if (retirementView)
			{
				properties.Add("prestige", prestigeInBank.Abbreviate());
				properties.Add("bonus", retireBonus.Abbreviate());
				properties.Add("points", EndorsementManager.instance.potentialPoints.ToString());

				m_retireBonus.text = LocalizationManager.instance.GetText("RetireBonus", properties);
			}
			else
			{
				// When retirement is not offered, the label shows progress instead. With nothing
				// banked it shows progress toward the first prestige. Otherwise it shows how far
				// the bank is from the minimum: a minimum of 100 with 30 banked shows 70 still
				// required.
				if (prestigeInBank.IsZero)
				{
					BigInteger progressLeft = RetirementManager.instance.GetProgressToFirstPrestige();

					BigInteger prestigeRequired = RetirementManager.instance.GetPrestigeRedDotMinium();

					properties.Add("progressLeft", progressLeft.Abbreviate());
					properties.Add("required", prestigeRequired.Abbreviate());

					m_retireBonus.text = LocalizationManager.instance.GetText("PrestigeFirstFollower", properties);
				}
				else
				{
					BigInteger prestigeRequired = RetirementManager.instance.GetPrestigeRedDotMinium() - prestigeInBank;

					properties.Add("progress", prestigeInBank.Abbreviate());
					properties.Add("required", prestigeRequired.Abbreviate());

					m_retireBonus.text = LocalizationManager.instance.GetText("PrestigeFirstRetirement", properties);
				}
			}
		}

		if (m_retireButton != null)
		{
			m_retireButton.interactable = retirementView;
		}
	}

	public void OnRetireInfo()
	{
		GameHelpDialog gameHelpDialog = DialogManager.instance.StackDialog<GameHelpDialog>(true);
		gameHelpDialog.Populate("retirement");
	}

	private void RefreshCloudSaveButton()
	{
		if (PlayFabManager.instance.IsClientLoggedIn())
		{
			// While a save started by the click handler is pending, the button stays disabled and
			// shows the saving text until OnUserSaved clears the flag.
			if (saving)
			{
				if (m_cloudSaveButton)
				{
					m_cloudSaveButton.interactable = false;
				}

				if (m_cloudSaveText)
				{
					m_cloudSaveText.text = LocalizationManager.instance.GetText("CloudSaveButton_Saving");
				}
			}
			else
			{
				float timeSinceLastSave = SessionManager.instance.GetTimeSinceLastSave();

				if (m_cloudSaveButton)
				{
					// Another manual save is allowed only once the time since the last save
					// reaches 10.0.
					m_cloudSaveButton.interactable = timeSinceLastSave >= 10.0f;
				}

				if (m_cloudSaveText)
				{
					Dictionary<string, string> properties = new Dictionary<string, string>()
					{
						{ "time", TimeUtil.FormatTime((int)timeSinceLastSave) }
					};
					m_cloudSaveText.text = LocalizationManager.instance.GetText("CloudSaveButton_LastSave", properties);
				}
			}
		}
		else
		{
			if (m_cloudSaveButton)
			{
				m_cloudSaveButton.interactable = false;
			}

			if (m_cloudSaveText)
			{
				m_cloudSaveText.text = LocalizationManager.instance.GetText("CloudSaveButton_NotLoggedIn");
			}
		}
	}

	private void RefreshGameStatsButton()
	{
		// Updates only while the stats button is visible, which Awake limits to development mode.
		if (m_gameStatsButton && m_gameStatsButton.gameObject.activeInHierarchy)
		{
			BigInteger timeBI = UserManager.instance.GetSavedStatGameValue("game_time");
			if (m_gameTimeText && timeBI != null)
			{
				int time = BigInteger.ToInt32(timeBI);
				m_gameTimeText.text = "Game Time:\n" + TimeUtil.FormatTime(time, 3, true);
			}
		}
	}

	public void OnCloudSaveButtonClick()
	{
		// The saving flag stops repeated clicks from starting a second save while one is pending.
		if (!saving)
		{
			if (PlayFabManager.instance.initialized && PlayFabManager.instance.IsClientLoggedIn())
			{
				saving = true;

				if (m_cloudSaveButton)
				{
					m_cloudSaveButton.interactable = false;
				}

				if (m_cloudSaveText)
				{
					m_cloudSaveText.text = LocalizationManager.instance.GetText("CloudSaveButton_Saving");
				}

				// OnUserSaved is the completion callback and the only place where saving is
				// cleared.
				SessionManager.instance.SaveUserImmediately(OnUserSaved, false);
			}
			else
			{
				string messageText = "CloudSave_NotLoggedIn";
				DialogHelper.DisplayAlert(messageText, (Dictionary<string, string>)null, null);
			}
		}
	}

	private void OnUserSaved()
	{
		saving = false;
	}

	public void OnRetireButtonClick()
	{
		DialogManager.instance.StackDialog<RetirementDialog>(true);
		FTUEManager.instance.TryTriggerRetirementFTUE();
	}

	public void OnResetButtonClick()
	{
		DialogHelper.DisplayConfirm(new ConfirmDialog.Options()
		{
			titleText = LocalizationManager.instance.GetText("ResetGame"),
			messageText = LocalizationManager.instance.GetText("ResetGameConfirmation"),
			acceptButtonCallback = delegate ()
			{
				// Every selectable component is disabled before the reset begins, so nothing in
				// the dialog can be pressed while it runs.
				DisableAllSelectableComponents(true);

				SessionManager.instance.ResetUser();
			}
		});
	}

	public void OnKongregateButtonClick()
	{
		// The registration box opens only when TryTriggerKongregateFTUE returns false.
		if (!FTUEManager.instance.TryTriggerKongregateFTUE())
		{
			KongregateManager.instance.ShowRegistrationBox();
		}
	}

	public void OnGameCenterButtonClick()
	{
        bool gcConnected = PlatformBindings.IsUserGCConnected();
        
        // When signed in, only Android offers a sign-out, behind a confirmation that also hides
        // the achievements button. When not signed in, any platform opens the login. On iPhone the
        // iOS button is hidden after either path.
        if (gcConnected)
		{
			if (PlatformUtil.isAndroid)
			{
				DialogHelper.DisplayFancyConfirm(new ConfirmDialog.Options()
				{
					messageText = LocalizationManager.instance.GetText("AndroidGameCenterLogout"),
					acceptButtonCallback = delegate ()
					{
						PlatformBindings.SignOutOfGameCenter();
						m_gameCenterAchievementsButton.gameObject.SetActive(false);
					}
				}, UncleSamState.Neutral_Idle);
			}
		}
		else if (gcConnected == false)
		{
			PlatformBindings.PresentGameCenterLogin();
		}

		if (PlatformUtil.isIPhone)
		{
			m_iosGameCenterButton.gameObject.SetActive(false);
		}
	}

	public void OnGameCenterAchievementsClick()
	{
		PlatformBindings.ShowGameCenterAchievements();
	}

	void OnDialogGridIndexChanged(int index)
	{
        // Android Game Center Logic
        // If the user is not connected to Game Center and they swipe over to this dialog then we do another check (a soft login attempt).
		// If the user somehow authenticates via the soft login attempt then we will display the Game Center achievements button.
        if (DialogGrid.instance && DialogGrid.instance.scrollRectSnap && (DialogGrid.instance.scrollRectSnap.selectedDialog == this) &&
			PlatformUtil.isAndroid && m_gameCenterAchievementsButton.gameObject.activeInHierarchy == false)
        {
			bool gcConnected = PlatformBindings.IsUserGCConnected();
			if (gcConnected)
			{
				m_gameCenterAchievementsButton.gameObject.SetActive(true);
			}
        }
    }

	void OnDestroy()
	{
		if (DialogGrid.instance && DialogGrid.instance.scrollRectSnap)
		{
			DialogGrid.instance.scrollRectSnap.onIndexChangedCallbacks -= OnDialogGridIndexChanged;
		}
	}
}
