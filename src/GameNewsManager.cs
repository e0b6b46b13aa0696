/*
 * Tracks whether the player has seen the newest news entry by comparing the last article in the
 * game_news config with a per-user tag. Newly created accounts have the tag set during Initialize,
 * so they start with nothing unseen.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameNewsManager : MonoBehaviourSingleton<GameNewsManager>
{
	public bool initialized { get; private set; }
	
	public GameNewsConfig config { get; private set; }
	
	/// <summary>
	/// User tag key that holds the last article marked as seen.
	/// </summary>
	private const string GAME_NEWS_TAG = "last_seen_news";
	
	public IEnumerator Initialize()
	{
		config = MonoBehaviourSingleton<ConfigManager>.instance.GetConfig<GameNewsConfig>("config", "game_news", false);
		
		// A missing config is logged, but initialization still completes; with no config, no news
		// ever counts as unseen.
		if(config == null)
		{
			Debug.LogError("unable to load config.");
		}
		
		if(MonoBehaviourSingleton<PlayFabManager>.instance.newlyCreated)
		{
			// Newly created users don't have news.
			MarkNewsAsSeen();
		}
		
		initialized = true;
		
		yield return null;
	}
	
	public bool HasUnseenNews()
	{
		bool unseenNews = false;
		
		string latestNews = GetLatestNewsArticle();
		string seenNews = MonoBehaviourSingleton<UserManager>.instance.GetTag(GAME_NEWS_TAG, true, null);
				
		// An empty or missing list never counts as unseen. Any difference between the last article
		// and the stored tag does, even if the last article is an older value.
		if(!String.IsNullOrEmpty(latestNews) && latestNews != seenNews)
		{
			unseenNews = true;
		}
		
		return unseenNews;
	}
	
	public void MarkNewsAsSeen()
	{
		string latestNews = GetLatestNewsArticle();
		
		if(!String.IsNullOrEmpty(latestNews))
		{
			MonoBehaviourSingleton<UserManager>.instance.SetTag(GAME_NEWS_TAG, latestNews, true);
		}
	}
	
	/// <summary>
	/// Returns the last entry of config.articles, or null when the config or the list is null or
	/// empty; with three articles it returns index 2.
	/// </summary>
	private string GetLatestNewsArticle()
	{
		string latestNews = null;
		
		// Always pull from the latest article.
		if(config != null && config.articles != null && config.articles.Count > 0)
		{
			int lastIndex = config.articles.Count - 1;
			latestNews = config.articles[lastIndex];
		}
		
		return latestNews;
	}
}
