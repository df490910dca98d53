/*
 * Asks a remote endpoint whether the current language has newer data, and saves any returned file
 * to the temporary cache. A check is triggered at start, by each Localization update event, on
 * resume from pause and by CheckForUpdate. It runs only when the stored interval has passed,
 * unless forceWarmStartCheck is set. While a check is running, isUpdating stops any other trigger
 * from starting a second one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class LocalizationManager : UIBehaviour
{
	[Serializable]
	private class RequestData
	{
		public string command;
		public string language_code;
		public string version_data;
		public int revision;
	}

	[Serializable]
	private class ResponseData
	{
		public int error;
		public string description;
		public string language_code;
		public string url;
		public string version_data;
		public int revision;
	}

	[SerializeField] private string apiUrl = "https://localization.example/update.php";
	[SerializeField] private bool enableUpdating;
	[SerializeField] private bool forceWarmStartCheck;
	/// <summary>
	/// Stays true for the whole coroutine, including its delay, so resume and update events are
	/// ignored until the run ends.
	/// </summary>
	private bool isUpdating;

	/// <summary>
	/// Reference instant for the minute counts that are stored and compared below.
	/// </summary>
	static DateTime epochStart = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);


	protected override void Start()
	{
		Localization.OnUpdate.AddListener(OnLocalizationUpdate);
		OnLocalizationUpdate();
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		if(!pauseStatus)
		{
			if(isUpdating)
				return;
			OnLocalizationUpdate();
		}		
	}


	public void CheckForUpdate()
	{
		OnLocalizationUpdate();
	}

	void OnLocalizationUpdate()
	{
		if(isUpdating)
			return;

		// Stored per language code, so each language has its own timer. The default of 0 makes a
		// first check due at once.
		var lastUpdated = PlayerPrefs.GetInt("last_language_update_check_"+Localization.currentCode, 0);
		// The interval is stored in hours. The default of 24 gives 1440 minutes, so a check saved
		// at minute 1000 is due once now passes 2440.
		var checkInterval = TimeSpan.FromHours(PlayerPrefs.GetInt("localization_update_interval", 24)).TotalMinutes;
		// With the flag set, every call that is not blocked by isUpdating starts a check whatever
		// the stored time.
		if(forceWarmStartCheck)
		{
			// force to check for update
			StopAllCoroutines();
			StartCoroutine(CheckForUpdatesEnumerator(10));
		}
		else if((DateTime.Now.ToUniversalTime() - epochStart).TotalMinutes - lastUpdated > checkInterval)
		{
			StopAllCoroutines();
			StartCoroutine(CheckForUpdatesEnumerator(10));
		}
	}

	System.Collections.IEnumerator CheckForUpdatesEnumerator(float DELAY)
	{
		isUpdating = true;

		yield return new WaitForSeconds(DELAY);

		// The check time is saved before the request, so a failed or empty answer still counts,
		// and the next unforced check waits a full interval.
		double now = (DateTime.Now.ToUniversalTime() - epochStart).TotalMinutes;
		PlayerPrefs.SetInt("last_language_update_check_"+Localization.currentCode, Mathf.RoundToInt((float)now));
		PlayerPrefs.Save();

		// The code is read after the delay and used for both the request and the cached file name.
		var code = Localization.currentCode;
		var request = new RequestData {
			command = "LOCALIZATION_UPDATE",
			language_code = code,
			version_data = Localization.versionData,
			revision = Localization.revision,
		};

		var form = new Dictionary<string, string>();
		try {
			form.Add("data", JsonUtility.ToJson(request));
		} catch(Exception e) {
			Debug.LogException(e);
			isUpdating = false;
			yield break;
		}
		var web = UnityEngine.Networking.UnityWebRequest.Post(apiUrl, form);
		web.disposeDownloadHandlerOnDispose = true;
		web.disposeUploadHandlerOnDispose = true;
		yield return web.SendWebRequest();

		if(!string.IsNullOrEmpty(web.error))
		{
			isUpdating = false;
			yield break;
		}

		// If the body cannot be parsed, the exception is swallowed and response stays null, so the
		// null check below ends the run.
		ResponseData response = null;
		try {
			response = JsonUtility.FromJson<ResponseData>(web.downloadHandler.text);
			// A nonzero error code or an empty url means there is nothing to download.
			if(response.error != 0)
			{
				isUpdating = false;
				yield break;
			}
			if(string.IsNullOrEmpty(response.url))
			{
				// no update
				isUpdating = false;
				yield break;
			}
		}
		catch(Exception)
		{
		}
		web.Dispose();

		if(response == null)
		{
			isUpdating = false;
			yield break;
		}

		var update = UnityEngine.Networking.UnityWebRequest.Get(response.url);
		update.disposeDownloadHandlerOnDispose = true;
		yield return update.SendWebRequest();
		if(string.IsNullOrEmpty(update.error))
		{
			if(update.downloadedBytes > 0)
			{
				// For example, code "en" writes lang_en.bytes in the temporary cache folder,
				// replacing any earlier file.
				var path = string.Format("{0}/lang_{1}.bytes", Application.temporaryCachePath, code);
				try {
					System.IO.File.WriteAllBytes(path, update.downloadHandler.data);
				} catch(Exception e) {
					Debug.LogException(e);
				}
				// This is reached even when the write failed, since that exception is only logged.
				Localization.SetLanguage(Localization.currentCode, true);
			}
			else
			{
				Debug.Log("Update file is empty :(");
			}
		}
		update.Dispose();

		isUpdating = false;
	}

	protected override void OnDestroy()
	{
		// This keeps events and a pending check from running on a destroyed component.
		Localization.OnUpdate.RemoveListener(OnLocalizationUpdate);
		StopAllCoroutines();
		base.OnDestroy();
	}
}
