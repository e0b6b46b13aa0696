using System;
using Alvedex;
using UnityEngine;

public class AchievementManager : MonoBehaviourSingleton<AchievementManager>
{

	private static string[] liberalLobbies = {"investment_liberal_1","investment_liberal_2","investment_liberal_3","investment_liberal_4","investment_liberal_5","investment_liberal_6"};
	private static string[] conservativeLobbies = {"investment_conservative_1","investment_conservative_2","investment_conservative_3","investment_conservative_4","investment_conservative_5","investment_conservative_6"};
	
	void Awake()
	{
		DontDestroyOnLoad (this.gameObject);
	}

	private bool IsEnabled()
	{
		#if UNITY_EDITOR
				return false;
		#endif
		return GameManager.instance.gameMode == GameMode.Default && (PlatformUtil.isAndroid || PlatformUtil.isIPhone);
	}

	// platform independent call
	public void NotifyCandidateSelected()
	{
		if(!IsEnabled())
			return;
		
		UnlockPlatformAchievement("pick_a_side");
	}
	
	// platform independent call
	public void NotifyCandidateLevelChanged(int level)
	{
		if(!IsEnabled())
			return;

		if (level == 1) {
			UnlockPlatformAchievement("road_to_white_house");
		}
		if(level == 20) 
		{
			UnlockPlatformAchievement("electable");
		}
		if(level == 50) 
		{
			UnlockPlatformAchievement("potus");
		}
	}

	// platform independent call
	public void NotifyUpgradePurchased(int count)
	{
		if(!IsEnabled())
			return;
		
		if (count == 75) 
		{
			UnlockPlatformAchievement("master_upgrader");
		}
	}

	// platform independent call
	public void NotifyInvestmentPurchased(int count)
	{
		if(!IsEnabled())
			return;
		
		if (count == 10000) 
		{
			UnlockPlatformAchievement("master_lobbyist");
		}
		
		var lib = PlayerPrefs.GetInt("liberal",0);
		var cons = PlayerPrefs.GetInt("conservative",0);
		if (lib == 0 || cons ==0) 
		{
			bool investedInAllLobbies = false;
			string alignmentAchievement = null;
			string[] lobbies = null;
			if (CandidateManager.instance.HasAnyAlignment()) {
				if(CandidateManager.instance.HasAlignment("liberal"))
				{
					lobbies = liberalLobbies; 
					alignmentAchievement = "liberalism";
				}
				else if(CandidateManager.instance.HasAlignment("conservative"))
				{
					lobbies = conservativeLobbies; 
					alignmentAchievement = "conservativism";
				}
			}
			
			if(lobbies != null)
			{
				foreach(var key in lobbies)
				{
					var inv = InvestmentManager.instance.GetInvestmentAmount(key);
					if(inv >= 1)
					{
						investedInAllLobbies = true;
					}
					else
					{
						investedInAllLobbies = false;
						break;
					}
				}
			}
			if(investedInAllLobbies)
			{
				UnlockPlatformAchievement(alignmentAchievement);
			}
		}
	}

	public void NotifyPrestigeCurrencyUpdated(BigInteger prestige)
	{
		if(!IsEnabled())
			return;
		
		//must be integer
		int prestigeInt;
		bool success = int.TryParse( prestige.ToString(), out prestigeInt );
		// Past the int range the parse fails, yet the threshold is passed too.
		if(!success && prestige > new BigInteger(int.MaxValue))
		{
			prestigeInt = int.MaxValue;
			success = true;
		}
		
		if(success)
		{
			if(prestigeInt >= 5000000)
			{
				UnlockPlatformAchievement("social_media_star");
			}
		}
	}
	
	// platform independent call
	public void NotifyOnRetire()
	{
		if(!IsEnabled())
			return;
		UnlockPlatformAchievement("retiree");
	}
	
	private void UnlockPlatformAchievement(string achievementName)
	{
		
		string achievementId = GetAchievementId(achievementName);
		if(string.IsNullOrEmpty(achievementId))
			return;
		
		var unlockedFlag = PlayerPrefs.GetInt(achievementId,0);
		if(unlockedFlag == 0)
		{
			PlatformBindings.UnlockGameCenterAchievement(achievementId);
			PlayerPrefs.SetInt(achievementId,1);
			PlayerPrefs.Save();
			Debug.Log ("Unlocking "+achievementName+" with id " + achievementId);
		}
	}

	private string GetAchievementId(string achievementName)
	{
		string achievementId = null;
		
		var achievement = GetConfig().achievements;
		foreach(var v in achievement)
		{
			if(v.name.Equals(achievementName) && v.achievementIds.ContainsKey(Application.platform.ToString()))
			{
				achievementId = v.achievementIds[Application.platform.ToString()];
				break;
			}
		}
		
		return achievementId;
	}

	private PlatformConfig GetConfig()
	{
		return ConfigManager.instance.GetConfig<PlatformConfig>("config","platform");
	}
}
