/*
 * Shows a campaign in a panel that has a tap-to-close button and an optional action button, and
 * loads the campaign image through a file cache. ShowAd stores the verifying flag and the
 * campaign, reveals the panel, starts the image coroutine and records an impression. Tapping the
 * main button records a click. The action button runs the campaign action instead. Both buttons
 * hide the panel. Subclasses customise Reveal and Hide.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using MelviNex.DataEntities;
using MelviNex.GameState.Entities;
using Core;

public class Advert : MonoBehaviour {
	
	[SerializeField]
	protected UIBistateInteractivePanel m_panel;
	[SerializeField]
	protected UIButton m_button;
	[SerializeField]
	protected UIButton m_actionButton;
	[SerializeField]
	protected SpriteText m_actionText;
	[SerializeField]
	protected MeshRenderer m_image;
	
	[SerializeField]
	protected GameObject m_loadingSpinner;
	
	protected MarketingType m_marketingType;
	public MarketingType MarketingType
	{
		get { return m_marketingType; }
		set 
		{
			m_marketingType = value;
			// Ensure ad is active so that coroutines can function
			if (!gameObject.active) gameObject.active = true;
		}
	}
	
	protected string m_buyPanel;
	
	public bool IsShowing { get { return m_panel.IsShowing; } }
	
	/// <summary>
	/// ShowAd sets this before Reveal because subclasses read it while revealing. Hide clears it.
	/// </summary>
	protected bool m_isVerifying = false;

	protected virtual void Awake()
	{
		m_button.SetValueChangedDelegate(OnButtonPress);
		m_actionButton.SetValueChangedDelegate(OnActionButtonPress);
	}
	
	public void ShowAd(MarketingType a_marketingType, bool a_showActionButton, bool a_isVerifying)
	{
		m_isVerifying = a_isVerifying;
		// Assigned through the property so the object is active before StartCoroutine below.
		this.MarketingType = a_marketingType;
		Reveal();
		StartCoroutine(LoadImageFromURL(m_marketingType.imageUrl));
		m_image.material.mainTexture = null;
		Core.Service.Data.MarketingService.RecordImpression(a_marketingType);
		gameObject.SetActiveRecursively(gameObject);
		m_actionButton.gameObject.SetActiveRecursively(a_showActionButton);
		
		// Localised text
		string actionLanguageKey = a_marketingType.ActionLanguageKey();
		// With no key, the label keeps whatever text it had before.
		if (actionLanguageKey != null)
		{
			m_actionText.Text = actionLanguageKey;
		}
	}
	
	public void OnAdReveal()
	{
		// Reads the cached file instead of downloading if an earlier load already wrote it.
		StartCoroutine(LoadImageFromURL(m_marketingType.imageUrl));
	}
	
	protected virtual void Reveal()
	{
		m_panel.Reveal();
	}
	
	public virtual void Hide()
	{
		m_panel.Hide();
		m_isVerifying = false;
		m_actionButton.gameObject.SetActiveRecursively(false);
	}
	
	protected void OnButtonPress(IUIObject obj)
	{
		Core.Service.Data.MarketingService.RecordClick(m_marketingType);
		Hide();
	}
	
	protected void OnActionButtonPress(IUIObject obj)
	{
		m_marketingType.Action();
		Hide();
	}
	
	public IEnumerator LoadImageFromURL(string url)
    {
		m_loadingSpinner.SetActiveRecursively(true);
		Color color = m_image.material.color;
		m_image.material.color = new Color(color.r,color.g,color.b,0.2f);
        // create cache folder path if it does not exist
        Directory.CreateDirectory(AdManager.Instance.m_imageCachePath);
        string hash = url.GetHashCode().ToString();

        // create local image path
        string localFile = AdManager.Instance.m_imageCachePath + hash;
        string localFileURL = "file://" + localFile;


        string errorString = null;
        // attempt to download image first if it is not in the cache
        if (!File.Exists(localFile))	
        {

            var downloader = new WWW(url);
            yield return downloader;
			
            if (string.IsNullOrEmpty(downloader.error))
            {
                File.WriteAllBytes(localFile, downloader.bytes);
			}
            else
            {
				// A failed download skips the local load entirely.
				errorString = downloader.error;
                // delete file because something went horribly wrong
                File.Delete(localFile);
            }

        }

        if (string.IsNullOrEmpty(errorString))
        {
            // load the image from local file
            url = localFileURL;
            var loader = new WWW(url);
            yield return loader;
    
            if (string.IsNullOrEmpty(loader.error))
            {
                m_image.material.mainTexture = loader.texture;
				m_loadingSpinner.SetActiveRecursively(false);
				m_image.material.color = new Color(color.r,color.g,color.b,1);
			}
			else
			{
				errorString = loader.error;
			}
        }

		if (!string.IsNullOrEmpty(errorString))
		{
			Env.Logger.LogWarning("Error loading advert image " + errorString);
		}
    }
}
