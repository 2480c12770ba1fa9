/*
 * Sends game events to GameAnalytics: an ended game as a completed progression event with its
 * mode, score and what was hit; coin gains as source resource events; plane purchases as a coin
 * sink; and store purchases as Google Play business events. Awake sets the singleton and
 * initializes GameAnalytics.
 */
using GameAnalyticsSDK;
using UnityEngine;

public class ReportManager : MonoBehaviour {
    
    public static ReportManager instance;
  
  	private void Awake() {
  		if(instance == null) {
  			instance = this;
  		}
  		else if(instance != this) {
  			Destroy(gameObject);
  		}

  		GameAnalytics.Initialize();
    }
    
    public void GameEnded (GameState gameState, string hit) {
		string gameMode = gameState.GameMode == GameMode.Fast ? "Fast" : "Normal";
        GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, gameMode, gameState.Score.ToString(), hit);
	    
	    // An ended game is also reported as a coin source equal to its score, when positive,
	    // matching what UpdateScore adds.
	    CoinsRewarded(gameState.Score, "game");
    }
	
	/// <summary>
	/// Reports the extra coins from a doubled reward as a separate source with reward type
	/// doubledGame.
	/// </summary>
	public void GameRewardDoubled (GameState gameState) {
		CoinsRewarded(gameState.Score, "doubledGame");
	}
	
	public void VideoAdWatched (int amount) {
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "coins", amount, "videoAd", string.Empty);
	}
    
    public void ShopItemBought (string currency, int amount, string itemType, string productId, string cart, string receipt, string signature = null) {
		GameAnalytics.NewBusinessEventGooglePlay(currency, amount, itemType, productId, cart, receipt, signature);
    }
    
    public void PlaneBought (int amount, string name) {
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Sink, "coins", amount, "plane", name);
    }
	
	public void CoinsBought (int amount) {
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "coins", amount, "iap", string.Empty);
	}
	
	/// <summary>
	/// Zero and negative amounts are not reported. The item type is always game, and the reward
	/// type (game or doubledGame) goes in the item id field.
	/// </summary>
	private void CoinsRewarded (int amount, string gameRewardType) {
		if(amount <= 0) return;
		GameAnalytics.NewResourceEvent(GAResourceFlowType.Source, "coins", amount, "game", gameRewardType);
	}
}
