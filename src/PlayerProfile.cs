/*
 * Keeps the player's progress (scores, coins, collected items, unlocked planes, daily streak and
 * the ads flag) in one ProfileData object, and stores it three ways: as encrypted JSON in
 * PlayerPrefs, as an encrypted backup copy, and as an encrypted byte blob passed to the cloud save
 * manager. Awake loads the local copy and subscribes to login changes. On login, leaderboard
 * scores not yet marked uploaded are submitted, then the cloud copy is fetched, merged with Join,
 * saved locally, and pushed back if it had fewer actions. Gameplay and purchase methods change
 * values, save and notify ChangedListeners; Save may run on a worker thread, so it only queues the
 * encrypted text, which FixedUpdate writes under the shared lock.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using Encryption;
using SimpleJSON;

public class PlayerProfile : MonoBehaviour {

	public delegate void OnChanged();
	
	/// <summary>
	/// PlayerPrefs keys: the main encrypted profile, its encrypted backup, and a flag per mode that
	/// is 0 while a new leaderboard score is pending and 1 once its upload reports success. The
	/// last key marks that the backup has already been merged.
	/// </summary>
	const string PROFILE = "profile";
	const string PROFILE_BACKUP = "profileBackup";
	const string NORMAL_SCORE_UPLOADED = "scoreUploaded";
	const string FAST_SCORE_UPLOADED = "fastScoreUploaded";
	const string BACKUP_RESTORED = "backupRestored";
	
	/// <summary>
	/// Set by the first instance to wake; any later instance destroys its GameObject in Awake.
	/// </summary>
	public static PlayerProfile instance;
	public Planes planes;
	public CloudSaveManager cloudSave;
	/// <summary>
	/// The live profile; LoadValues replaces it, and everything else changes it in place through
	/// setters and merges.
	/// </summary>
	private ProfileData profileData;
	/// <summary>
	/// Encrypted profile text waiting for FixedUpdate to write; null when nothing is pending.
	/// Several saves between two FixedUpdate calls result in one write of the latest text.
	/// </summary>
	private string profileToSave;
	/// <summary>
	/// Taken by each save and by FixedUpdate's write, so saves run one at a time and the last
	/// snapshot taken is the one stored.
	/// </summary>
	private readonly object saveLock = new object();

	public static event OnChanged ChangedListeners;

	/// <summary>
	/// A duplicate returns right after destroying itself, so only the kept instance sets up cloud
	/// save, loads values and subscribes to login changes.
	/// </summary>
	private void Awake() {
		if(instance == null) {
			instance = this;
		}
		else if(instance != this) {
			Destroy(gameObject);
			return;
		}
		cloudSave.Initialize(CloudSaveLoaded);
		LoadValues();
		SocialController.LoginChangedListeners += LoginChanged;
	}

	/// <summary>
	/// Runs after every object's Awake, so Planes receives the ids loaded in Awake once it has set
	/// itself up.
	/// </summary>
	private void Start() {
		UpdatePlanes();
	}

	private void OnDestroy() {
		SocialController.LoginChangedListeners -= LoginChanged;
	}

	/// <summary>
	/// Starts from default values and overlays the stored profile when one exists. A failed decrypt
	/// is swallowed and leaves decrypted null, which FromJSON ignores, so the defaults stay. A
	/// backup is written the first time a stored profile loads and no backup exists yet.
	/// </summary>
	private void LoadValues() {
		profileData = new ProfileData();
		
		if(!PlayerPrefs.HasKey(PROFILE)) return;
		string decrypted = null;
		try {
			string profileJSONEncrypted = PlayerPrefs.GetString(PROFILE);
			decrypted = EncryptionHelper.Decrypt(profileJSONEncrypted, "YOUR_PROFILE_KEY");
		}
		catch {}
		profileData.FromJSON(decrypted);

		if(!PlayerPrefs.HasKey(PROFILE_BACKUP)) {
			// backup local values
			SaveBackup();
		}
	}

	private void RestoreBackup() {
		// The early return needs both a missing backup and the restored flag set to 1; the only
		// caller already requires a backup and an unset flag.
		if(!PlayerPrefs.HasKey(PROFILE_BACKUP) && PlayerPrefs.HasKey(BACKUP_RESTORED) && PlayerPrefs.GetInt(BACKUP_RESTORED) == 1) {
			return;
		}
		
		string decrypted = null;
		try {
			string profileJSONEncrypted = PlayerPrefs.GetString(PROFILE_BACKUP);
			decrypted = EncryptionHelper.Decrypt(profileJSONEncrypted, "YOUR_BACKUP_KEY");
		}
		catch {}

		// If the backup can't be decrypted, this profile stays at defaults with 0 actions, so Join
		// keeps the live values, and each maximum leaves the live stats as they are.
		ProfileData backupProfileData = new ProfileData();
		backupProfileData.FromJSON(decrypted);
		profileData.Join(backupProfileData);

		UpdatePlanes();
		DispatchChanged();
		
		// Set after the merge so the backup is merged at most once, even across later logins.
		PlayerPrefs.SetInt(BACKUP_RESTORED, 1);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Passes a new list built from the profile's ids, rather than the profile's own list.
	/// </summary>
	private void UpdatePlanes() {
		List<int> unlockedIds = new List<int>();
		foreach (int planeId in profileData.unlockedPlaneIds) {
			unlockedIds.Add(planeId);
		}
		planes.SetUnlockedPlanes(unlockedIds);
	}
	
	/// <summary>
	/// Acts only on login, not on logout; the cloud copy arrives later through CloudSaveLoaded.
	/// </summary>
	private void LoginChanged(bool loggedIn) {
		if(!loggedIn) return;
		SubmitScores();
		LoadCloudSave();
	}

	private void LoadCloudSave() {
		cloudSave.Load();
	}

	/// <summary>
	/// Callback given to cloudSave.Initialize. An empty array means the cloud holds nothing; the
	/// local profile is uploaded only if it has recorded at least one action.
	/// </summary>
	private void CloudSaveLoaded(byte[] data) {
		if(data.Length == 0) {
			// no data found
			if(profileData.actions > 0) {
				SaveToCloud();
			}
			return;
		}
		string profileJSONEncrypted = FromBytes(data);
		string profileJSON = EncryptionHelper.Decrypt(profileJSONEncrypted, "YOUR_CLOUD_SAVE_KEY");
		ProfileData otherProfile = new ProfileData(profileJSON);

		// The backup is merged first, and only once, so its values are included before the local
		// copy is compared with the cloud copy.
		if(PlayerPrefs.HasKey(PROFILE_BACKUP) && (!PlayerPrefs.HasKey(BACKUP_RESTORED) || PlayerPrefs.GetInt(BACKUP_RESTORED) == 0)) {
			RestoreBackup();
		}
		
		// Taken before Join, because Join raises actions to the larger count. Example: with 40
		// local actions and 25 in the cloud, the local points are kept, actions stays 40, and
		// since 25 < 40 the merged profile is uploaded. With 60 in the cloud, the cloud points and
		// streak are taken and nothing is uploaded.
		long prevActions = profileData.actions;
		
		profileData.Join(otherProfile);
		UpdatePlanes();
		// Stores locally without counting an action or uploading.
		Save(false);
		
		DispatchChanged();
		
		// the save sent is older
		if(otherProfile.actions < prevActions) {
			SaveToCloud();
		}
	}

	/// <summary>
	/// Submits each mode's leaderboard score when its flag is missing or 0. These callbacks only
	/// log the result and leave the flags unchanged, so only UpdateLeaderboardScore's successful
	/// submit sets a flag to 1.
	/// </summary>
	private void SubmitScores() {
		string message = "from login";
		if(!PlayerPrefs.HasKey(NORMAL_SCORE_UPLOADED) || PlayerPrefs.GetInt(NORMAL_SCORE_UPLOADED) == 0) {
			SocialController.instance.SubmitScore(profileData.normalLeaderboardScore, message, GameMode.Normal, result => {
				Debug.Log("Normal Score Reported: " + result);
			});
		}
		if(!PlayerPrefs.HasKey(FAST_SCORE_UPLOADED) || PlayerPrefs.GetInt(FAST_SCORE_UPLOADED) == 0) {
			SocialController.instance.SubmitScore(profileData.fastLeaderboardScore, message, GameMode.Fast, result => {
				Debug.Log("Normal Score Reported: " + result);
			});
		}
	}

	/// <summary>
	/// Returns true only when the game beat the best score for its mode. The leaderboard score and
	/// the best score are tracked separately, and Join merges each by taking the larger value.
	/// </summary>
	public bool UpdateScore(GameState gameState) {
		int score = gameState.Score;
		bool newBest = false;
		GameMode gameMode = gameState.GameMode;
		if(gameMode == GameMode.Normal) {
			if (score > profileData.normalLeaderboardScore) {
				profileData.normalLeaderboardScore.Value = score;
				UpdateLeaderboardScore(gameMode);
			}
		  
			if(score > profileData.bestNormalScore) {
				newBest = true;
				profileData.bestNormalScore.Value = score;
			}
		}

		if(gameMode == GameMode.Fast) {
			if (score > profileData.fastLeaderboardScore) {
		  		profileData.fastLeaderboardScore.Value = score;
				UpdateLeaderboardScore(gameMode);
			}
		  
			if(score > profileData.bestFastScore) {
				newBest = true;
				profileData.bestFastScore.Value = score;
			}
		}

		GamesPlayed = GamesPlayed + 1;
		if(score > 0) {
			// Coins earned equal the score, and only a positive score adds any.
			Points += score;
		}
		if(gameState.StarsCollected > 0) {
			TotalStars += gameState.StarsCollected;
		}
		if(gameState.NumShieldsCollected > 0) {
			TotalShieldsCollected += gameState.NumShieldsCollected;
		}
		if(gameState.NumSpeedsCollected > 0) {
			TotalSpeedsCollected += gameState.NumSpeedsCollected;
		}

		UpdateSubsequentDaysPlayed();
		
		// The parameterless Save counts an action and uploads. On this thread it only builds the
		// texts under saveLock; the PlayerPrefs write happens later in FixedUpdate.
		new System.Threading.Thread(Save).Start();
		DispatchChanged();
		
		return newBest;
	}

	public void DoubleReward(GameState gameState) {
		// The RewardDoubled flag on the GameState limits this to once per game. Example: a score
		// of 120 adds 120 coins in UpdateScore and another 120 here.
		if(gameState.RewardDoubled) return;
		
		gameState.RewardDoubled = true;
		Points += gameState.Score;
		new System.Threading.Thread(Save).Start();
		DispatchChanged();
	}

	/// <summary>
	/// Days counts whole days from midnight of the stored date to now. A game on the next calendar
	/// day gives 1 and extends the streak; two or more days later gives a larger value and resets
	/// the streak to 1; the same day gives 0 and changes nothing. The date is written and parsed
	/// with the current culture's short format.
	/// </summary>
	void UpdateSubsequentDaysPlayed () {
		DateTime now = DateTime.Now;
		if(profileData.yesterdayGameDate.Length == 0) {
			// new player
			profileData.yesterdayGameDate = now.ToShortDateString();
			profileData.subsequentDaysPlayed.Value = 1;
		}
		else { // existing player
			DateTime last = DateTime.Parse(profileData.yesterdayGameDate);
			int diff = now.Subtract(last).Days;
			// new consecutive game day
			if(diff == 1) {
				profileData.yesterdayGameDate = now.ToShortDateString();
				profileData.subsequentDaysPlayed.Value = profileData.subsequentDaysPlayed + 1;
			}
			// broke streak
			else if(diff > 1) {
				profileData.yesterdayGameDate = now.ToShortDateString();
				profileData.subsequentDaysPlayed.Value = 1;
			}
		}
	}

	public void AddCoins(int amount) {
		// Zero and negative amounts are ignored. The save runs on the calling thread, counts an
		// action and uploads.
		if(amount <= 0) return;
		
		Points += amount;
		Save();
		DispatchChanged();
	}
	
	private void UpdateLeaderboardScore(GameMode gameMode) {
		string scoreUploadedKey = gameMode == GameMode.Fast ? FAST_SCORE_UPLOADED : NORMAL_SCORE_UPLOADED;
		int score = gameMode == GameMode.Fast ? profileData.fastLeaderboardScore : profileData.normalLeaderboardScore;
		// The flag is cleared before submitting and set to 1 only when the callback reports
		// success, so a failed submit leaves 0 and SubmitScores sends the score again at the next
		// login.
		PlayerPrefs.SetInt(scoreUploadedKey, 0);
		SocialController.instance.SubmitScore(score, "after game", gameMode, result => {
			if (result) {
				PlayerPrefs.SetInt(scoreUploadedKey, 1);
			}
		});
	}

	public void SetSelectedPlane(int selectedPlaneId) {
		// Saves only when the choice changes. Save(false) neither counts an action nor uploads, so
		// a plane choice alone never makes this copy win a merge.
		if(profileData.planeId != selectedPlaneId) {
			profileData.planeId.Value = selectedPlaneId;
			Save(false);
		}
	}
	
	private void DispatchChanged() {
	  	if(ChangedListeners != null) ChangedListeners();
	}

	/// <summary>
	/// The price passed in must be positive and must equal the fixed price for plane ids 1 to 7,
	/// and the player must hold at least that many points. For other ids, only the positivity and
	/// balance checks apply. Example: plane 3 at 5000 with 6000 points gives true; plane 3 at 4000
	/// gives false.
	/// </summary>
	public bool CanBuyPlane(int planeId, int points) {
		if(points <= 0) return false;
		if(planeId == 1 && points != 500) return false;
		if(planeId == 2 && points != 2000) return false;
		if(planeId == 3 && points != 5000) return false;
		if(planeId == 4 && points != 20000) return false;
		if(planeId == 5 && points != 35000) return false;
		if(planeId == 6 && points != 50000) return false;
		if(planeId == 7 && points != 80000) return false;
		if(Points < points) return false;
		return true;
	}

	public bool BuyPlane(int planeId, int points) {
		if(CanBuyPlane(planeId, points)) {
			Points -= points;
			// The id is added only if absent, so the list never holds an id twice.
			if(!profileData.unlockedPlaneIds.Contains(planeId)) {
				profileData.unlockedPlaneIds.Add(planeId);
			}
			UpdatePlanes();
			Save();
			DispatchChanged();
			return true;
		}
		else {
			return false;
		}
	}

	public void SetAdsRemoved(bool adsRemoved) {
		// No-op when the value is unchanged; otherwise it saves on a worker thread.
		if(profileData.adsRemoved == adsRemoved) return;
		
		profileData.adsRemoved.Value = adsRemoved;
		new System.Threading.Thread(Save).Start();
		DispatchChanged();
	}

	/// <summary>
	/// Matches ThreadStart, so it can be passed to new Thread; the overload with a parameter can't
	/// be.
	/// </summary>
	private void Save() {
		Save(true);
	}
	
	private void Save(bool saveToCloud = true) {
		lock(saveLock) {
			// Only saves that upload count an action, so the count orders copies across devices
			// when Join compares them.
			if(saveToCloud) profileData.actions++;
			string json = profileData.ToJSON();
			string encrypted = EncryptionHelper.Encrypt(json, "YOUR_PROFILE_KEY");
			profileToSave = encrypted;
			// The cloud copy is made from the same JSON but encrypted with a different key from
			// the local one.
			if(saveToCloud) SaveToCloud(json);
		}
	}

	public int NumUnlockedPlanes {
		get {
			return profileData.unlockedPlaneIds.Count;
		}
	}

	private void SaveToCloud(string profileJSON = "") {
		// An empty argument means the current profile is serialized here.
		if(profileJSON.Length == 0) {
			profileJSON = profileData.ToJSON();
		}
		cloudSave.Save(CreateCloudSave(profileJSON));
	}

	/// <summary>
	/// The payload is the encrypted text as UTF-8 bytes; CloudSaveLoaded reverses this with
	/// FromBytes and the same key.
	/// </summary>
	private byte[] CreateCloudSave(string profileJSON) {
		string encrypted = EncryptionHelper.Encrypt(profileJSON, "YOUR_CLOUD_SAVE_KEY");
		return ToBytes(encrypted);
	}

	private void SaveBackup() {
		// Writes to PlayerPrefs immediately, not through the queued profileToSave.
		string encrypted = EncryptionHelper.Encrypt(profileData.ToJSON(), "YOUR_BACKUP_KEY");
		PlayerPrefs.SetString(PROFILE_BACKUP, encrypted);
		PlayerPrefs.Save();
	}

	private byte[] ToBytes(string fromString) {
		return Encoding.UTF8.GetBytes (fromString);
	}

	private string FromBytes(byte[] bytes) {
		return Encoding.UTF8.GetString(bytes);
	}

	/// <summary>
	/// Writes the queued text on the main thread. Writing and clearing under saveLock means a
	/// snapshot queued by another thread can't arrive between the write and the reset to null and
	/// be lost.
	/// </summary>
	private void FixedUpdate() {
		lock(saveLock) {
			if(profileToSave != null) {
				PlayerPrefs.SetString(PROFILE, profileToSave);
				PlayerPrefs.Save();
				profileToSave = null;
			}
		}
	}

	////////// 
	// VALUE ACCESSORS

	public int BestNormalScore {
		get {
			return profileData.bestNormalScore;
		}
	}

	public int BestFastScore {
		get {
			return profileData.bestFastScore;
		}
	}
	
	public int PlaneId {
		get {
			return profileData.planeId;
		}
	}

	public bool AdsRemoved {
		get {
			return profileData.adsRemoved;
		}
	}
	
	/// <summary>
	/// The private setter means coins change only through this class's methods.
	/// </summary>
	public int Points {
		get {
			return profileData.points;
		}
		private set {
			profileData.points.Value = value;
		}
	}

	public int TotalStars {
		get {
			return profileData.totalStars;
		}
		private set {
			profileData.totalStars.Value = value;
		}
	}

	/// <summary>
	/// The count Join uses to decide which copy's points, planes and streak are kept.
	/// </summary>
	public long Actions {
		get {
			return profileData.actions;
		}
	}

	public int SubsequentDaysPlayed {
		get {
			return profileData.subsequentDaysPlayed;
		}
	}

	public int GamesPlayed {
		get {
			return profileData.gamesPlayed;
		}
		private set {
			profileData.gamesPlayed.Value = value;
		}
	}

	public int TotalShieldsCollected {
		get {
			return profileData.totalShields;
		}
		private set {
			profileData.totalShields.Value = value;
		}
	}

	public int TotalSpeedsCollected {
		get {
			return profileData.totalSpeeds;
		}
		private set {
			profileData.totalSpeeds.Value = value;
		}
	}

	public void DeleteCloudSave() {
		cloudSave.Delete();
	}

	////////// 
	// CONTEXT MENU HELPERS
	
	[ContextMenu("Add 1000 Points")]
	private void Add1000Points() {
		// Editor helpers change Points and notify listeners without saving, so the added points
		// are stored only by the next save.
		Points += 1000;
		DispatchChanged();
	}
	
	[ContextMenu("Add 5000 Points")]
	private void Add5000Points() {
		Points += 5000;
		DispatchChanged();
	}
	
	[ContextMenu("Add 10000 Points")]
	private void Add10000Points() {
		Points += 10000;
		DispatchChanged();
	}
	
	[ContextMenu("Reset")]
	private void Reset () {
		// Deletes only the stored profile key; the in-memory profile, the backup and the flags
		// remain, so the next save writes the current values back. Unity also calls a method named
		// Reset in the editor when the component is added or reset.
		PlayerPrefs.DeleteKey(PROFILE);
		PlayerPrefs.Save();
		DispatchChanged();
	}
	
	////////// 
	// PROFILE DATA CLASS
	
	private class ProfileData {
	  /// <summary>
	  /// JSON keys; renaming one makes existing saves load that field as its default.
	  /// </summary>
	  const string ACTIONS1 = "a1";
	  const string ACTIONS2 = "a2";
	  const string BEST_NORMAL_SCORE = "bestScore";
	  const string BEST_FAST_SCORE = "bestFastScore";
	  const string POINTS = "points";
	  const string TOTAL_STARS = "tStars";
	  const string NORMAL_LEADERBOARD_SCORE = "leaderboardScore";
	  const string FAST_LEADERBOARD_SCORE = "fastLeaderboardScore";
	  const string UNLOCKED_PLANES = "unlockedPlanes";
	  const string SELECTED_PLANE = "selectedPlane";
	  const string YESTERDAY_GAME_DATE = "YGD";
	  const string SUBSEQUENT_DAYS_PLAYED = "sDaysPlayed";
	  const string ADS_REMOVED = "r";
	  const string GAMES_PLAYED = "gamesPlayed";
	  const string TOTAL_SHIELDS = "tShields";
	  const string TOTAL_SPEEDS = "tSpeeds";
	  
	  /// <summary>
	  /// actions is stored as two ints: a1 = actions mod 1e9 and a2 = actions / 1e9. Example:
	  /// 2,500,000,123 is stored as a1 500,000,123 and a2 2, and FromJSON rebuilds it as
	  /// 500,000,123 + 2 × 1e9.
	  /// </summary>
	  const long SECOND_ACTIONS_MULTIPLIER = 1000000000;

	  /// <summary>
	  /// Number of saves that uploaded; in Join the higher count decides which copy's points,
	  /// planes and streak are kept.
	  /// </summary>
	  public long actions;
	  public SaltedInt bestNormalScore;
	  public SaltedInt bestFastScore;
	  public SaltedInt normalLeaderboardScore;
	  public SaltedInt fastLeaderboardScore;
	  public SaltedInt points;
	  public SaltedInt totalStars;
	  public SaltedInt planeId;
	  public SaltedBool adsRemoved;
	  public SaltedInt gamesPlayed;
	  public List<int> unlockedPlaneIds;
	  /// <summary>
	  /// Empty until the first finished game; UpdateSubsequentDaysPlayed treats empty as a new
	  /// player.
	  /// </summary>
	  public string yesterdayGameDate;
	  public SaltedInt subsequentDaysPlayed;
	  public SaltedInt totalShields;
	  public SaltedInt totalSpeeds;
	  
	  public ProfileData() {
	  	CreateValues();
	  }

	  public ProfileData(string json) {
	  	CreateValues();
		FromJSON(json);
	  }

	  private void CreateValues() {
	  	actions = 0;
	  	// Each salted value starts at 0 with a random salt in the range -1000 to 999.
	  	bestNormalScore = new SaltedInt(0, UnityEngine.Random.Range(-1000, 1000));
	  	bestFastScore = new SaltedInt(0, UnityEngine.Random.Range(-1000, 1000));
	  	normalLeaderboardScore = new SaltedInt(0, UnityEngine.Random.Range(-1000, 1000));
	  	fastLeaderboardScore = new SaltedInt(0, UnityEngine.Random.Range(-1000, 1000));
	  	points = new SaltedInt(0, UnityEngine.Random.Range(-1000, 1000));
	  	totalStars = new SaltedInt(0, UnityEngine.Random.Range(-1000, 1000));
	  	planeId = new SaltedInt(0, UnityEngine.Random.Range(-1000, 1000));
	  	adsRemoved = new SaltedBool(false, UnityEngine.Random.Range(-1000, 1000));
	  	gamesPlayed = new SaltedInt(0, UnityEngine.Random.Range(-1000, 1000));
	  	unlockedPlaneIds = new List<int>();
	  	yesterdayGameDate = string.Empty;
	  	subsequentDaysPlayed = new SaltedInt(0, UnityEngine.Random.Range(-1000, 1000));
	    totalShields = new SaltedInt(0, UnityEngine.Random.Range(-1000, 1000));
	  	totalSpeeds = new SaltedInt(0, UnityEngine.Random.Range(-1000, 1000));
	  }
	  
	  public void FromJSON (string profile) {
		// Null input returns before anything is set, including actions. Otherwise only the keys
		// present are applied, so a save missing a field keeps that field's default.
		if(profile == null) return;
		JSONNode profileNode = JSON.Parse(profile);
		if(profileNode[BEST_NORMAL_SCORE] != null) {
  		  bestNormalScore.Value = profileNode[BEST_NORMAL_SCORE].AsInt;
		}
		if(profileNode[BEST_FAST_SCORE] != null) {
  		  bestFastScore.Value = profileNode[BEST_FAST_SCORE].AsInt;
		}
		if(profileNode[NORMAL_LEADERBOARD_SCORE] != null) {
  		  normalLeaderboardScore.Value = profileNode[NORMAL_LEADERBOARD_SCORE].AsInt;
		}
		if(profileNode[FAST_LEADERBOARD_SCORE] != null) {
  		  fastLeaderboardScore.Value = profileNode[FAST_LEADERBOARD_SCORE].AsInt;
		}
		if(profileNode[POINTS] != null) {
  		  points.Value = profileNode[POINTS].AsInt;
		}
		if(profileNode[TOTAL_STARS] != null) {
  		  totalStars.Value = profileNode[TOTAL_STARS].AsInt;
		}
		if(profileNode[SELECTED_PLANE] != null) {
		  planeId.Value = profileNode[SELECTED_PLANE].AsInt;
		}
		if(profileNode[GAMES_PLAYED] != null) {
  		  gamesPlayed.Value = profileNode[GAMES_PLAYED].AsInt;
		}
		if(profileNode[ADS_REMOVED] != null) {
  		  // Any nonzero number counts as true; ToJSON writes 2 or 0.
  		  adsRemoved.Value = profileNode[ADS_REMOVED].AsInt != 0;
		}
		if(profileNode[UNLOCKED_PLANES] != null) {
  		  var unlockedIds = profileNode[UNLOCKED_PLANES].AsArray;
		  // Cleared first, so the stored list replaces the current ids instead of adding to them.
		  unlockedPlaneIds.Clear();
		  for(int i = 0; i < unlockedIds.Count; i++) {
		      unlockedPlaneIds.Add(unlockedIds[i].AsInt);
		  }
		}
		if(profileNode[YESTERDAY_GAME_DATE] != null) {
		  yesterdayGameDate = profileNode[YESTERDAY_GAME_DATE];
		}
		if(profileNode[SUBSEQUENT_DAYS_PLAYED] != null) {
  		  subsequentDaysPlayed.Value = profileNode[SUBSEQUENT_DAYS_PLAYED].AsInt;
		}
		if(profileNode[TOTAL_SHIELDS] != null) {
		  totalShields.Value = profileNode[TOTAL_SHIELDS].AsInt;
		}
		if(profileNode[TOTAL_SPEEDS] != null) {
		  totalSpeeds.Value = profileNode[TOTAL_SPEEDS].AsInt;
		}
		if(profileNode[ACTIONS1] != null && profileNode[ACTIONS2] != null) {
  		  actions = profileNode[ACTIONS1].AsInt + SECOND_ACTIONS_MULTIPLIER * profileNode[ACTIONS2].AsInt;
		}
		else { // this is a hack to get *some* actions difference between random values and zero
		  // Example: 3500 points and 2 unlocked planes give 3 + 20 + 1 = 24 actions.
		  actions = (points / 1000) + ((unlockedPlaneIds.Count - 1) * 20) + 1;
		}
	  }



	  /// <summary>
	  /// Writes every field from an empty object, so a profile that is loaded and then saved always
	  /// gets both action halves. With no unlocked planes, nothing is assigned under
	  /// UNLOCKED_PLANES, and FromJSON keeps its empty list.
	  /// </summary>
	  public string ToJSON () {
	    JSONNode profileNode = JSON.Parse("{}");
		profileNode[BEST_NORMAL_SCORE].AsInt = bestNormalScore;
		profileNode[NORMAL_LEADERBOARD_SCORE].AsInt = normalLeaderboardScore;
		profileNode[BEST_FAST_SCORE].AsInt = bestFastScore;
		profileNode[FAST_LEADERBOARD_SCORE].AsInt = fastLeaderboardScore;
		profileNode[POINTS].AsInt = points;
		profileNode[TOTAL_STARS].AsInt = totalStars;
		profileNode[SELECTED_PLANE].AsInt = planeId;
		profileNode[ADS_REMOVED].AsInt = adsRemoved ? 2 : 0;
		profileNode[GAMES_PLAYED].AsInt = gamesPlayed;
		profileNode[ACTIONS1].AsInt = (int)(actions % SECOND_ACTIONS_MULTIPLIER);
		profileNode[ACTIONS2].AsInt = Mathf.FloorToInt(actions / SECOND_ACTIONS_MULTIPLIER);
		profileNode[YESTERDAY_GAME_DATE] = yesterdayGameDate;
		profileNode[SUBSEQUENT_DAYS_PLAYED].AsInt = subsequentDaysPlayed;
		profileNode[TOTAL_SHIELDS].AsInt = totalShields;
		profileNode[TOTAL_SPEEDS].AsInt = totalSpeeds;
		int i = 0;
		foreach(var planeId in unlockedPlaneIds) {
		  profileNode[UNLOCKED_PLANES][i].AsInt = planeId;
		  i++;
		}

		return profileNode.ToString();
      }
      
      /// <summary>
      /// Points, the streak date and count, and the union of plane ids are taken only when the
      /// other copy has strictly more actions. Scores and collected totals take the larger value in
      /// every case, ads removal is kept if either copy has it, and actions becomes the larger
      /// count. Example: with 30 actions and 900 points here and 45 actions and 400 points in the
      /// other, points become 400.
      /// </summary>
      public void Join(ProfileData other) {
      	if(other.actions > this.actions) {
      		// other data is more recent, use their values
			points.Value = other.points;
			foreach(int planeId in other.unlockedPlaneIds) {
				if(!unlockedPlaneIds.Contains(planeId)) {
					unlockedPlaneIds.Add(planeId);
				}
			}
			yesterdayGameDate = other.yesterdayGameDate;
			subsequentDaysPlayed.Value = other.subsequentDaysPlayed;
      	}
      	
        bestNormalScore.Value = Mathf.Max(bestNormalScore, other.bestNormalScore);
        bestFastScore.Value = Mathf.Max(bestFastScore, other.bestFastScore);
        normalLeaderboardScore.Value = Mathf.Max(normalLeaderboardScore, other.normalLeaderboardScore);
        fastLeaderboardScore.Value = Mathf.Max(fastLeaderboardScore, other.fastLeaderboardScore);
        totalStars.Value = Mathf.Max(totalStars, other.totalStars);
        gamesPlayed.Value = Mathf.Max(gamesPlayed, other.gamesPlayed);
		totalShields.Value = Mathf.Max(totalShields, other.totalShields);
		totalSpeeds.Value = Mathf.Max(totalSpeeds, other.totalSpeeds);
        adsRemoved.Value = adsRemoved || other.adsRemoved;

        actions = System.Math.Max(actions, other.actions);
      }
	}
}
