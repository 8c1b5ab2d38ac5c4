// Stand-in for the Soomla store (the billing service): the catalogue types that StoreAsset
// builds, SoomlaStore.Initialize, StoreInventory.BuyItem and the StoreEvents that report back.
// It answers unpaid: every purchase is cancelled unless a test sets PurchasesSucceed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soomla.Store {
	public interface IStoreAssets {
		int GetVersion();
		VirtualCurrency[] GetCurrencies();
		VirtualGood[] GetGoods();
		VirtualCurrencyPack[] GetCurrencyPacks();
		VirtualCategory[] GetCategories();
	}

	public class VirtualItem {
		public string ItemId;
		/// <summary>
		/// Keeps only the item id; the name and description, which Soomla's VirtualItem keeps, are
		/// dropped here.
		/// </summary>
		public VirtualItem(string name, string description, string itemId) { ItemId = itemId; }
	}

	public class PurchasableVirtualItem : VirtualItem {
		public PurchaseType PurchaseType;
		public PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId) { PurchaseType = purchaseType; }
	}

	public class VirtualCurrency : VirtualItem {
		public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId) { }
	}

	public class VirtualCurrencyPack : PurchasableVirtualItem {
		public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount, string currencyItemId, PurchaseType purchaseType)
			: base(name, description, itemId, purchaseType) { }
	}

	public abstract class VirtualGood : PurchasableVirtualItem {
		protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) { }
	}

	public class VirtualCategory {
		public VirtualCategory(string name, List<string> goodItemIds) { }
	}

	public abstract class PurchaseType { }

	public class PurchaseWithMarket : PurchaseType {
		public MarketItem MarketItem;
		public PurchaseWithMarket(string productId, double price) { MarketItem = new MarketItem(productId, price); }
	}

	public class MarketItem {
		public string ProductId, MarketPriceAndCurrency;
		public MarketItem(string productId, double price) {
			ProductId = productId;
			MarketPriceAndCurrency = "$" + price.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
		}
	}

	public static class StoreEvents {
		public static Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase = delegate { };
		public static Action<PurchasableVirtualItem> OnMarketPurchaseCancelled = delegate { };
		public static Action<List<MarketItem>> OnMarketItemsRefreshFinished = delegate { };
	}

	public static class SoomlaStore {
		internal static IStoreAssets assets;
		/// <summary>Takes the catalogue and reports the market's prices for its packs.</summary>
		public static void Initialize(IStoreAssets storeAssets) {
			assets = storeAssets;
			StoreEvents.OnMarketItemsRefreshFinished(Packs().Select(p => ((PurchaseWithMarket)p.PurchaseType).MarketItem).ToList());
		}
		internal static IEnumerable<VirtualCurrencyPack> Packs() => assets.GetCurrencyPacks().Where(p => p.PurchaseType is PurchaseWithMarket);
	}

	public static class StoreInventory {
		/// <summary>Off unless a test's own call turns it on: the market then reports each purchase as paid.</summary>
		public static bool PurchasesSucceed;
		internal static void Reset() {
			PurchasesSucceed = false;
			SoomlaStore.assets = null;
			StoreEvents.OnMarketPurchase = delegate { };
			StoreEvents.OnMarketPurchaseCancelled = delegate { };
			StoreEvents.OnMarketItemsRefreshFinished = delegate { };
		}
		public static void BuyItem(string itemId) {
			VirtualCurrencyPack pack = SoomlaStore.Packs().First(p => p.ItemId == itemId);
			// Raises the outcome at once, inside this call, whereas Soomla raises it later from
			// the market's purchase flow.
			if (PurchasesSucceed) StoreEvents.OnMarketPurchase(pack, "", new Dictionary<string, string>());
			else StoreEvents.OnMarketPurchaseCancelled(pack);
		}
	}
}
