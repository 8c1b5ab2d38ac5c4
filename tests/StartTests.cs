/*
 * Starts the game from the first scene and checks it lands in the menu with 70 level buttons, ten
 * unlocked, gift marks, a store price and five lives, and that level 6's start popup shows its 10
 * moves and closes back to the menu.
 */
using Soomla.Store;
using UnityEngine;
using Xunit;

public class StartTests : GameTest {
	[Fact]
	public void FirstSceneSetsUpAndEndsInTheMenu() {
		MainMenuController menu = StartGame();
		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal(70, MenuButtons().Length);
		Assert.Equal(new[] { 10 }, Ints("UNLOCKED"));
		Assert.Equal(70, PlayerPrefsX.GetBoolArray("levels_with_gift").Length);
		Assert.Equal("$0.99", GuiControll.Instance.assets[((PurchaseWithMarket)StoreAsset.LIVES_PACK.PurchaseType).MarketItem.ProductId]);
		Assert.Equal("5", GameObject.Find("Lives_Header/lives_txt").GetComponent<UnityEngine.UI.Text>().text);
	}

	[Fact]
	public void LevelSceneOpensOnItsStartPopup() {
		MonolithController level = OpenLevel(6);
		Assert.True(level.popupPannel.activeSelf);
		Assert.Equal("levelStart", level.puc._cState);
		Assert.Equal("10", level.puc.totalMoves_text.text);
		Press(level.puc.close_btn);
		Host.Frame();
		Assert.Equal(1, Application.loadedLevel);
	}
}
