using Soomla.Store;


/// <summary>
/// SOOMLA catalogue with one currency and no goods. Every purchasable item is a currency pack
/// bought through the platform market.
/// </summary>
public class StoreAsset : IStoreAssets {

	/// <summary>
	/// SOOMLA compares this number with the stored catalogue version. Raise it when the items
	/// change so they are reloaded.
	/// </summary>
	public int GetVersion() {
		return 0;
	}
	
	public VirtualCurrency[] GetCurrencies() {
		return new VirtualCurrency[]{LIVES_CURRENCY};
	}
	
	/// <summary>
	/// Empty because nothing is sold as a virtual good, only as currency packs.
	/// </summary>
	public VirtualGood[] GetGoods() {
		return new VirtualGood[] {};
	}
	
	public VirtualCurrencyPack[] GetCurrencyPacks() {
		// Only packs listed here are known to the store. A new pack field must also be added to
		// this array.
		return new VirtualCurrencyPack[] {LIVES_PACK, LIVES_PACK_12, LIVES_PACK_18, LEVELS_PACK, INFINITE_PACK, INFINITE_PACK_1, INFINITE_PACK_24, INFINITE_PACK_48, FREEZE_PACK_5, FREEZE_PACK_15, FREEZE_PACK_50, REWIND_PACK_4, REWIND_PACK_12, REWIND_PACK_50, TIPJAR_PACK_1, TIPJAR_PACK_2, TIPJAR_PACK_3,MOVES_PACK_3, MOVES_PACK_5, MOVES_PACK};
	}
	
	public VirtualCategory[] GetCategories() {
		// The category holds no item ids.
		return new VirtualCategory[]{GENERAL_CATEGORY};
	}
	
	/** Static Final Members **/
	
	public static VirtualCategory GENERAL_CATEGORY = new VirtualCategory (
		"General", new System.Collections.Generic.List<string>()
	);
	
	/// <summary>
	/// Arguments are name, description and item id. Packs point at a currency through this id
	/// string, not through a reference.
	/// </summary>
	public static VirtualCurrency LIVES_CURRENCY = new VirtualCurrency (
		"Life",
		"Lives currency",
		"lives_currency_ID"
	);

	/// <summary>
	/// Arguments are name, description, item id, amount credited, currency item id, and the market
	/// product id with its price. Item ids and product ids must each stay unique across the
	/// catalogue. Product ids must match the products set up in the app store consoles.
	/// </summary>
	public static VirtualCurrencyPack LIVES_PACK = new VirtualCurrencyPack (
		                                       "5 lives",                   // name
		                                       "Get 5 lives",                    // description
		                                       "5lives",                            // item id
		                                       5,                              // number of currencies in the pack
		                                       "lives_currency_ID",             // the currency associated with this pack
		                                       new PurchaseWithMarket("com.zalrofen.plockit.livespack", 0.99)
	                                       );

	/// <summary>
	/// Lives tiers are 5, 12 and 18 lives at 0.99, 1.99 and 2.99.
	/// </summary>
	public static VirtualCurrencyPack LIVES_PACK_12 = new VirtualCurrencyPack (
		"12 lives",                   // name
		"Get 12 lives",                    // description
		"12lives",                            // item id
		12,                              // number of currencies in the pack
		"lives_12_currency_ID",             // the currency associated with this pack
		new PurchaseWithMarket("com.zalrofen.plockit.livespack12", 1.99)
	);

	public static VirtualCurrencyPack LIVES_PACK_18 = new VirtualCurrencyPack (
		"18 lives",                   // name
		"Get 18 lives",                    // description
		"18lives",                            // item id
		18,                              // number of currencies in the pack
		"lives_18_currency_ID",             // the currency associated with this pack
		new PurchaseWithMarket("com.zalrofen.plockit.livespack18", 2.99)
	);

	/// <summary>
	/// Levels are credited through the lives currency id, with an amount of 10.
	/// </summary>
	public static VirtualCurrencyPack LEVELS_PACK = new VirtualCurrencyPack (
		"10 levels",                   // name
		"Get 10 levels",                    // description
		"10levels",                            // item id
		10,                              // number of currencies in the pack
		"lives_currency_ID",             // the currency associated with this pack
		new PurchaseWithMarket("com.zalrofen.plockit.levelspack", 0.99)
	);

	public static VirtualCurrencyPack MOVES_PACK = new VirtualCurrencyPack (
		                                       "5 moves",                   // name
		                                       "Get 5 additional moves",                    // description
		                                       "5moves",                            // item id
		                                       10,                              // number of currencies in the pack
		                                       "lives_currency_ID",             // the currency associated with this pack
		new PurchaseWithMarket("com.zalrofen.plockit.moves", 0.99)
	                                       );
	
	/// <summary>
	/// The timed infinite-lives packs differ only by item id, product id and price. The duration
	/// appears only in the name and description.
	/// </summary>
	public static VirtualCurrencyPack INFINITE_PACK = new VirtualCurrencyPack (
		"Infinite lives for a month",                   // name
		"Get infinite lives for a month",                    // description
		"InfiniteLives",                            // item id
		10,                              // number of currencies in the pack
		"lives_currency_ID",             // the currency associated with this pack
		new PurchaseWithMarket("com.zalrofen.plockit.infinite", 3.00)
	);

	public static VirtualCurrencyPack INFINITE_PACK_1 = new VirtualCurrencyPack (
		                                            "Infinite lives for one hour",                   // name
		                                            "Get infinite lives for an hour",                    // description
		                                            "InfiniteLives1h",                            // item id
		                                            10,                              // number of currencies in the pack
		                                            "lives_currency_ID",             // the currency associated with this pack
		new PurchaseWithMarket("com.zalrofen.plockit.infinite1", 0.99)
	                                            );

	public static VirtualCurrencyPack INFINITE_PACK_24 = new VirtualCurrencyPack (
		"Infinite lives for 24 hours",                   // name
		"Get infinite lives for 24 hours",                    // description
		"InfiniteLives24h",                            // item id
		10,                              // number of currencies in the pack
		"lives_currency_ID",             // the currency associated with this pack
		new PurchaseWithMarket("com.zalrofen.plockit.infinite24", 4.99)
	);

	public static VirtualCurrencyPack INFINITE_PACK_48 = new VirtualCurrencyPack (
		                                 "Infinite lives for 48 hours",                   // name
		                                 "Get infinite lives for 48 hours",                    // description
		                                 "InfiniteLives48h",                            // item id
		                                 10,                              // number of currencies in the pack
		                                 "lives_currency_ID",             // the currency associated with this pack
		new PurchaseWithMarket("com.zalrofen.plockit.infinite48", 6.99)
	                                 );

	/// <summary>
	/// The three donation packs share a name and description. Only item id, product id and price
	/// tell them apart.
	/// </summary>
	public static VirtualCurrencyPack TIPJAR_PACK_1 = new VirtualCurrencyPack (
		"Donate and support",                   // name
		"Support further game development by making a donation",                    // description
		"TipJar1",                            // item id
		10,                              // number of currencies in the pack
		"tip_jar_ID",             // the currency associated with this pack
		new PurchaseWithMarket("com.zalrofen.plockit.donate1", 0.99)
	);

	public static VirtualCurrencyPack TIPJAR_PACK_2 = new VirtualCurrencyPack (
		"Donate and support",                   // name
		"Support further game development by making a donation",                    // description
		"TipJar2",                            // item id
		10,                              // number of currencies in the pack
		"tip_jar_ID",             // the currency associated with this pack
		new PurchaseWithMarket("com.zalrofen.plockit.donate5", 4.99)
	);

	public static VirtualCurrencyPack TIPJAR_PACK_3 = new VirtualCurrencyPack (
		"Donate and support",                   // name
		"Support further game development by making a donation",                    // description
		"TipJar3",                            // item id
		10,                              // number of currencies in the pack
		"tip_jar_ID",             // the currency associated with this pack
		new PurchaseWithMarket("com.zalrofen.plockit.donate10", 9.99)
	);

	/// <summary>
	/// Freeze tiers of 5, 15 and 50 cost 0.99, 0.99 and 1.99.
	/// </summary>
	public static VirtualCurrencyPack FREEZE_PACK_5 = new VirtualCurrencyPack (
		"Freeze pack x5",                   // name
		"Freeze yout moves x5",                    // description
		"Freeze5",                            // item id
		10,                              // number of currencies in the pack
		"freeze_pack_ID",             // the currency associated with this pack
		new PurchaseWithMarket("com.zalrofen.plockit.freeze5", 0.99)
	);

	public static VirtualCurrencyPack FREEZE_PACK_15 = new VirtualCurrencyPack (
		"Freeze pack x15",                   // name
		"Freeze yout moves x15",                    // description
		"Freeze15",                            // item id
		10,                              // number of currencies in the pack
		"freeze_pack_ID",             // the currency associated with this pack
		new PurchaseWithMarket("com.zalrofen.plockit.freeze15", 0.99)
	);

	public static VirtualCurrencyPack FREEZE_PACK_50 = new VirtualCurrencyPack (
		"Freeze pack x50",                   // name
		"Freeze yout moves x50",                    // description
		"Freeze50",                            // item id
		10,                              // number of currencies in the pack
		"freeze_pack_ID",             // the currency associated with this pack
		new PurchaseWithMarket("com.zalrofen.plockit.freeze50", 1.99)
	);

	/// <summary>
	/// Rewind tiers of 4, 12 and 50 cost 0.99, 1.99 and 11.99.
	/// </summary>
	public static VirtualCurrencyPack REWIND_PACK_4 = new VirtualCurrencyPack (
		"Rewind pack x4",                   // name
		"Rewind x4",                    // description
		"Rewind4",                            // item id
		10,                              // number of currencies in the pack
		"rewind_pack_ID",             // the currency associated with this pack
		new PurchaseWithMarket("com.zalrofen.plockit.rewind4", 0.99)
	);

	public static VirtualCurrencyPack REWIND_PACK_12 = new VirtualCurrencyPack (
		"Rewind pack x12",                   // name
		"Rewind x12",                    // description
		"Rewind12",                            // item id
		10,                              // number of currencies in the pack
		"rewind_pack_ID",             // the currency associated with this pack
		new PurchaseWithMarket("com.zalrofen.plockit.rewind12", 1.99)
	);

	public static VirtualCurrencyPack REWIND_PACK_50 = new VirtualCurrencyPack (
		"Rewind pack x50",                   // name
		"Rewind x50",                    // description
		"Rewind50",                            // item id
		10,                              // number of currencies in the pack
		"rewind_pack_ID",             // the currency associated with this pack
		new PurchaseWithMarket("com.zalrofen.plockit.rewind50", 11.99)
	);


	/// <summary>
	/// Moves packs credit 3 at 0.99 and 5 at 1.99.
	/// </summary>
	public static VirtualCurrencyPack MOVES_PACK_3 = new VirtualCurrencyPack (
		"Moves pack x3",                   // name
		"Moves x3",                    // description
		"Moves3",                            // item id
		3,                              // number of currencies in the pack
		"moves_pack_ID",             // the currency associated with this pack
		new PurchaseWithMarket("com.zalrofen.plockit.moves3", 0.99)
	);

	public static VirtualCurrencyPack MOVES_PACK_5 = new VirtualCurrencyPack (
		                                 "Moves pack x5",                   // name
		                                 "Moves x5",                    // description
		                                 "Moves5",                            // item id
		                                 5,                              // number of currencies in the pack
		                                 "moves_pack_ID",             // the currency associated with this pack
		new PurchaseWithMarket("com.zalrofen.plockit.moves5", 1.99)
	                                 );


	
}
