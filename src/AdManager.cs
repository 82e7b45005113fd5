/*
 * Keeps one scene-wide instance that schedules and clears local reminders for marketing campaigns
 * and opens the full-screen advert. Awake publishes the instance and the image cache folder, which
 * Advert reads when loading images. Start reconciles every MarketingType once per launch, using
 * PlayerPrefs keyed by entityId to hold the notification id returned by the scheduler.
 * ShowFullScreen picks the next campaign of the requested type from the marketing service and
 * hands it to the serialized advert.
 */
using System;
using System.IO;
using UnityEngine;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;
using Core;

public class AdManager : MonoBehaviour {
	
	
	
	#region Singleton

	/// <summary>
	/// Stays null until Awake runs; Advert reads the cache path through it.
	/// </summary>
	private static AdManager instance;
	
	public static AdManager Instance
	{
		get
		{
			return instance;
		}
	}

	#endregion
	
	
	
	#region Image caching
	
	public string m_imageCachePath;
	
	#endregion
	
	
	
	#region Ads

	[SerializeField]
	Advert m_advertFullScreen;
	
	/// <summary>
	/// Yields null when the serialized advert is not an AdvertFullScreen, because it uses an as
	/// cast.
	/// </summary>
	public AdvertFullScreen FullScreenAdvert
	{
		get { return m_advertFullScreen as AdvertFullScreen; }
	}

	#endregion Ads
	
	public bool isShowingAd
	{
		get { return m_advertFullScreen.IsShowing; }
	}

	private void Awake()
	{
		instance = this;
		m_imageCachePath = Application.temporaryCachePath + "/marketingimagecache/";
	}

	void Start()
	{
		foreach (MarketingType marketingType in Env.DataSet.GetSet<MarketingType>())
		{
			// A valid campaign with no stored key that has not finished gets one reminder, and its
			// returned id is stored so later launches skip it. A stored campaign that has finished
			// has its notification cancelled and its key removed. An invalid campaign with no key
			// is left alone.
			if(!PlayerPrefs.HasKey(marketingType.entityId) && marketingType.isValid)
			{
				if(!marketingType.hasFinished(Env.Clock.Now.Date))
				{
					PlayerPrefs.SetString(marketingType.entityId,SetLocalReminder(marketingType));
				}
			}
			else if(PlayerPrefs.HasKey(marketingType.entityId))
			{
				if(marketingType.hasFinished(Env.Clock.Now.Date))
				{
					Env.LocalNotifier.removeNotification(PlayerPrefs.GetString(marketingType.entityId));
					
					PlayerPrefs.DeleteKey(marketingType.entityId);
				}
			}
		}
	}

	/// <summary>
	/// Show a given advert
	/// Advert will close itself after being tapped
	/// </summary>
	/// <param name="a_advert"></param>
	/// <returns>True if advert was able to be opened, false otherwise</returns>
	private bool ShowAd<T>(Advert a_advert, bool a_showActionButton, bool a_isVerifying)
	{
		// Returns false when there is no network, no campaign of type T, or a campaign without an
		// image URL.
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			return false;
		}
		
		MarketingType marketing = Core.Service.Data.MarketingService.GetNextOfType<T>();
		if (marketing == null)
		{
			Env.Logger.Log("No marketing found for ad (" + a_advert.name + ")");
			return false;
		}
		
		if (marketing.imageUrl == null)
		{
			Env.Logger.Log("No image url found for ad (" + a_advert.name + ")");
			return false;
		}
		
		Env.Logger.Log("Showing " + marketing.entityId + " ad (" + a_advert.name + ")");
		a_advert.ShowAd(marketing, a_showActionButton, a_isVerifying);
		return true;
	}

	private bool ShowAd(Advert a_advert, bool a_showActionButton, bool a_isVerifying)
	{
		return ShowAd<MarketingType>(a_advert, a_showActionButton, a_isVerifying);
	}

	public bool ShowFullScreen<T>(bool a_showActionButton, bool a_isVerifying)
	{
		return ShowAd<T>(m_advertFullScreen, a_showActionButton, a_isVerifying);
	}
	
	public bool ShowFullScreen(bool a_showActionButton = false, bool a_isVerifying = false)
	{
		return ShowFullScreen<MarketingType>(a_showActionButton, a_isVerifying);
	}
	
	private string SetLocalReminder(MarketingType marketingType)
	{
		// Truncates the campaign start to local midnight and adds the configured hour: a start at
		// 14:30 with notificationHour 10 gives 10:00 local that day, which is then converted to
		// UTC.
		DateTime eventTime = new System.DateTime(marketingType.startDateLocalTicks, DateTimeKind.Local).Date.AddHours((double)GameProperties.Instance.marketing.notificationHour);
		
		Notification notification = new Notification
		{
			type = "promo",
			time = eventTime.ToUniversalTime(),
			action = Core.Service.GetLocalisedString( "OK" ) ,
			text = Core.Service.GetLocalisedString( marketingType.notificationText )		
		};
		 return Env.LocalNotifier.scheduleLocalNotification(notification);
	}

	private void ClearPlayerPrefs()
	{
		foreach (MarketingType marketingType in Env.DataSet.GetSet<MarketingType>())
		{
			PlayerPrefs.DeleteKey(marketingType.entityId);
		}
	}

	private void ClearImageCache()
	{
		foreach (string cachedFile in Directory.GetFiles(m_imageCachePath))
		{
			File.Delete(cachedFile);
		}
	}
}
