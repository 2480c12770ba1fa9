/*
 * Holds an ads configuration id from 0 to 5 in a salted int, chosen by matching fetched text
 * against six fixed strings; any other text selects 5. Awake applies the text cached from the last
 * successful fetch. Start begins a coroutine that waits two seconds, downloads the text, caches
 * and applies it, and raises adsConfigChanged. After a failed request it tries again in 15
 * seconds, and after a success it fetches again in 300 seconds, each time by starting a new
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;

public class RemoteConfig : MonoBehaviour {

	public UnityEvent adsConfigChanged;
	
	private SaltedInt adsConfig;

	private void Awake() {
		// The id stays 0 until a cached or downloaded value is applied.
		adsConfig = new SaltedInt(0, Random.Range(-500, 500));
		// load cached value if available
		if(PlayerPrefs.HasKey("arc")) {
			string adsConfigHash = PlayerPrefs.GetString("arc");
			UpdateAdsConfigId(adsConfigHash);
		}
	}

	private void UpdateAdsConfigId(string adsConfigHash) {
		if("5ef61d805f347eaa052f96f69b6ea4db".Equals(adsConfigHash)) {
			adsConfig.Value = 0;
		}
		else if("c129b034ade055605373eda9d5d7a065".Equals(adsConfigHash)) {
			adsConfig.Value = 1;
		}
		else if("4adafdc62f73992aac645d790329f994".Equals(adsConfigHash)) {
			adsConfig.Value = 2;
		}
		else if("582663e2cde19ddf010c11c3d6eb3739".Equals(adsConfigHash)) {
			adsConfig.Value = 3;
		}
		else if("0eda50699de530120e17bad4d43b4d78".Equals(adsConfigHash)) {
			adsConfig.Value = 4;
		}
		else if("08c6c1b30e7b371520dabb6cb8bf226d".Equals(adsConfigHash)) {
			adsConfig.Value = 5;
		}
		else {
			adsConfig.Value = 5;
		}
	}
	
	private void Start() {
		StartCoroutine(LoadConfig());
	}
	
	private IEnumerator LoadConfig(float delay = 2) {
		// Uses unscaled time so a changed or zero time scale doesn't stretch the wait.
		float delayEndTime = Time.unscaledTime + delay;
		while(Time.unscaledTime < delayEndTime) yield return null;
		
		// try to download new config
		UnityWebRequest adsConfigWww = UnityWebRequest.Get("https://studio.example/missiles/ac.php?v=1");
		adsConfigWww.chunkedTransfer = false;
		yield return adsConfigWww.SendWebRequest();
	
		if(adsConfigWww.isNetworkError || adsConfigWww.isHttpError) {
			StartCoroutine(LoadConfig(15f));
		}
		else {
			// store current version
			string adsConfigHash = adsConfigWww.downloadHandler.text;
			UpdateAdsConfigId(adsConfigHash);
			PlayerPrefs.SetString("arc", adsConfigHash);
			PlayerPrefs.Save();
			
			// dispatch config changed
			adsConfigChanged.Invoke();
			StartCoroutine(LoadConfig(300f));
		}
		adsConfigWww.Dispose();
	}

	public int AdsConfigId {
		get {
			return adsConfig.Value;
		}
	}
}
