using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Soomla.Store;

/// <summary>
/// Kept across scenes, one instance. Gives the saved values their starting state on the first
/// run, opens the store with StoreAsset and keeps its market prices, and hands a finished purchase
/// to the matching ...Complete of the screen that asked for it; a cancelled one grants nothing.
/// </summary>
public class GuiControll : MonoBehaviour {
	public static GuiControll Instance;

	public int numOfLevels = 70;
	// Market product id to its price text, in the store's order.
	public Dictionary<string, string> assets = new Dictionary<string, string>();
	public int livesLeft;
	public int lastCompleted;

	Action purchaseComplete;

	void Awake () {
		if (Instance) {
			DestroyImmediate(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		Instance = this;
	}

	void Start () {
		if (PlayerPrefsX.GetIntArray("UNLOCKED").Length == 0) {
			PlayerPrefsX.SetIntArray("UNLOCKED", new int[]{10});
			PlayerPrefsX.SetIntArray("tried", new int[]{0});
			PlayerPrefsX.SetIntArray("lives", new int[]{5});
			PlayerPrefsX.SetIntArray("freeze", new int[]{0});
			PlayerPrefsX.SetIntArray("rewind", new int[]{0});
			PlayerPrefsX.SetIntArray("waitInfinite", new int[]{0});
			PlayerPrefsX.SetIntArray("addSeconds", new int[]{0});
			PlayerPrefsX.SetIntArray("gifts", new int[]{0});
			PlayerPrefsX.SetIntArray("levels_started", new int[numOfLevels]);
			bool[] gifts = new bool[numOfLevels];
			for (int i = 0; i < numOfLevels; i++) {
				gifts[i] = true;
			}
			PlayerPrefsX.SetBoolArray("levels_with_gift", gifts);
			PlayerPrefsX.SetBool("SoundsOn", true);
			PlayerPrefsX.SetBool("MusicOn", true);
		}
		StoreEvents.OnMarketItemsRefreshFinished += onMarketItemsRefreshFinished;
		StoreEvents.OnMarketPurchase += onMarketPurchase;
		StoreEvents.OnMarketPurchaseCancelled += onMarketPurchaseCancelled;
		SoomlaStore.Initialize(new StoreAsset());
		Application.LoadLevel(1);
	}

	void onMarketItemsRefreshFinished (List<MarketItem> items) {
		foreach (MarketItem item in items) {
			assets[item.ProductId] = item.MarketPriceAndCurrency;
		}
	}

	void onMarketPurchase (PurchasableVirtualItem pvi, string payload, Dictionary<string, string> extra) {
		Action complete = purchaseComplete;
		purchaseComplete = null;
		if (complete != null) {
			complete();
		}
	}

	void onMarketPurchaseCancelled (PurchasableVirtualItem pvi) {
		purchaseComplete = null;
	}

	void Buy (string itemId, Action complete) {
		purchaseComplete = complete;
		StoreInventory.BuyItem(itemId);
	}

	public void BuyLives (MainMenuController caller, int num) {
		Buy(num + "lives", () => caller.BuyLivesComplete(num));
	}

	/// <summary>
	/// 1, 24 and 48 hours have their own packs; any other count buys the month.
	/// </summary>
	public void BuyInfinite (MainMenuController caller, int hours) {
		Buy(hours == 1 || hours == 24 || hours == 48 ? "InfiniteLives" + hours + "h" : "InfiniteLives", () => caller.InfiniteLivesComplete(hours));
	}

	public void BuyFreeze (MainMenuController caller, int num) {
		Buy("Freeze" + num, () => caller.FreezeComplete(num));
	}

	public void BuyRewind (MainMenuController caller, int num) {
		Buy("Rewind" + num, () => caller.RewindComplete(num));
	}

	public void BuyLevels (MainMenuController caller) {
		Buy("10levels", caller.LevelsComplete);
	}

	public void TipJar (MainMenuController caller, int num) {
		Buy(num == 10 ? "TipJar3" : num == 5 ? "TipJar2" : "TipJar1", () => caller.TipComplete(num));
	}

	public void BuyMoves (PopupController caller, int num) {
		Buy("Moves" + num, () => caller.MovesComplete(num));
	}

	public void BuyIngameFreeze (PopupController caller, int num) {
		Buy("Freeze" + num, () => caller.FreezeComplete(num));
	}

	public void BuyIngameRewind (PopupController caller, int num) {
		Buy("Rewind" + num, () => caller.RewindComplete(num));
	}

	/// <summary>
	/// Shows livesLeft on the menu's lives header; outside the menu there is none.
	/// </summary>
	public void SetLivesLeft () {
		GameObject canvas = GameObject.Find("Canvas");
		if (canvas != null) {
			canvas.GetComponent<MainMenuController>().Lives_Header.transform.GetChild(0).GetComponent<Text>().text = livesLeft.ToString();
		}
	}

	public void AskForNotifications () {
		PlayerPrefsX.SetBool("NotificationsOnNew", true);
	}

	public void ReloadCurrentLevel (bool toMenu) {
		Application.LoadLevel(toMenu ? 1 : Application.loadedLevel);
	}
}
