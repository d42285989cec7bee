/*
 * Captures the current screen and hands it to the native share sheet, together with a population
 * message and a store link. Before the capture it hides the listed canvas groups and the ad
 * banner, waits for the frame to finish drawing, and polls until the image file exists. Afterwards
 * it gives each group back its previous alpha. It shows the banner again unless ads were purchased
 * away.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using ELDETEC;

public class ShareButton : MonoBehaviour
{
	[SerializeField]
	protected CanvasGroup[] hidingObj;

	/// <summary>
	/// Saved alphas, sized to hidingObj in Awake, so each group gets back exactly its own value.
	/// </summary>
	protected float[] prevHidingObjAlphas;

	protected bool isCapturing;

	string imageName = "com_example_economicity_ss.png";
	string imagePath { get { return Path.Combine(Application.persistentDataPath, imageName); } }

	void Awake() 
	{
		prevHidingObjAlphas = new float[hidingObj.Length];
	}
	
	public void ClickCallback()
	{
		SoundManager.Instance.PlaySe("click");
		if (isCapturing) return;
		isCapturing = true;
		StartCoroutine(captureAndShare());
	}

	private IEnumerator captureAndShare()
	{
		// The old file is removed first so the File.Exists poll below waits for the new capture
		// and not a stale one.
		deleteSS();
		AdListener.Instance.HideBanner();
		
		for(int i = 0; i < hidingObj.Length; ++i)
		{
			prevHidingObjAlphas[i] = hidingObj[i].alpha;
			hidingObj[i].alpha = 0;
		}
		
		// Waiting for the end of the frame lets the hidden UI be drawn without those groups before
		// capturing.
		yield return new WaitForEndOfFrame();

		Debug.Log("CaptureScreenshot imagePath : " + imagePath);
		ScreenCapture.CaptureScreenshot(imageName);

		int counter = 0;
		while(!File.Exists(imagePath))
		{
			// Gives up after about 121 frames and shares anyway, even if no file appeared.
			if(counter++ > 120) 
			{
				Debug.Log("Capture Failed ... " + imagePath);
				break;
			}
			yield return new WaitForEndOfFrame();
		}

		yield return new WaitForEndOfFrame();

		share(); 
		if (!GameVariables.Instance.IsPurchasedNoAdsAndTwice) 
		{
			AdListener.Instance.ShowBanner();
		}
		
		for(int i = 0; i < hidingObj.Length; ++i)
		{
			hidingObj[i].alpha = prevHidingObjAlphas[i];
		}
		isCapturing = false;
	}

	private void deleteSS() 
	{
		if(File.Exists(imagePath))
		{
			File.Delete(imagePath);
		}
	}

	private void share() 
	{
		var share_url = "";
		share_url = "https://play.google.com/store/apps/details?id="+Config.androidAppId;

		var share_message = "";
		// Japanese system language gets the Japanese text and every other language gets English;
		// both mention the day the goal population was passed, and add a note when no enhanced
		// building was used.
		if(Application.systemLanguage == SystemLanguage.Japanese)
		{
			share_message = "【エコノミシティ】で、" + CityResources.Instance.Population.ToString() +"人都市を作ったよ。\n";
			if(CityResources.Instance.IsOverGoalPopulation())
			{
				share_message += GameVariables.Instance.Over100000Day.ToString() +"日目で10万人を突破したよ。\n";
                if (!GameVariables.Instance.IsUseEnhancedBuilding())
                {
                    share_message += "★★しかも建物の増強無しだよ★★\n";
				}
			}
		}
		else
		{
			share_message = "【Economicity】I got " + CityResources.Instance.Population.ToString() +" people city!\n";
			if(CityResources.Instance.IsOverGoalPopulation())
			{
				share_message += "【Economicity】I reached 100,000 people on day " + GameVariables.Instance.Over100000Day.ToString() +"\n";
                if (!GameVariables.Instance.IsUseEnhancedBuilding())
                {
                    share_message += "And no reinfored buildings!! \n";
                }
			}
		}

		share_message += "\n#Economicity\n";

		SocialConnector.SocialConnector.Share(share_message, share_url, imagePath);
	}

	void OnDisable()
	{
		// A capture stopped with the screen lets the next tap start a new one.
		isCapturing = false;
	}

	private void OnApplicationQuit() 
	{
		// Removing the capture on quit keeps the screenshot from staying in persistent storage.
		deleteSS();
	}
}
