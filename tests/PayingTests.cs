/*
 * Checks paying for coins, feathers and special offers, plus rewarded videos and the ad icon, in
 * GameScene against the in-process server. Unibiller.testPaysNext holds the receipt that the next
 * purchase returns; when it is not set, the purchase is not paid. A paid purchase's order is then
 * checked by the server before anything is credited. Each test starts a known player with 1000
 * coins and checks both the labels and the server's User.
 */
using System.Collections.Generic;
using System.Linq;
using GameServer;
using manager;
using UnityEngine;
using Xunit;

/// <summary>Paying: coins and feathers behind the billing stand-in, the special offer, free videos, the ad icon.</summary>
public class PayingTests
{
	/// <summary>What the store hands over for a paid order: the order data and its signature.</summary>
	static string Receipt(string orderId) => MiniJSON.Json.Serialize(new Dictionary<string, object> {
		["json"] = MiniJSON.Json.Serialize(new Dictionary<string, object> { ["orderId"] = orderId }), ["signature"] = "signed" });

	/// <summary>A money offer of coins, a fish and a theme, an hour left.</summary>
	static void Offer(GameState s, User u) => u.Offers.Add(new GameServer.Offer { Coins = 5000, CreatureId = "101", ThemeId = "3", EndsAt = s.Now + 3600 });

	/// <summary>
	/// Runs once for a coin pack and once for a special offer, with no receipt set.
	/// </summary>
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void AnUnpaidPurchaseCreditsNothing(bool offer)
	{
		using var game = Game.Known(out _, (s, u) => { if (offer) Offer(s, u); });
		GameScene scene = game.EnterGameScene();
		User user = game.Server.State.Users.Values.Single();
		int fish = user.Birds.Count;
		if (offer)
		{
			scene.specialOfferDialog.Show();
			scene.specialOfferDialog.BuyOffer();
		}
		else
		{
			EventDelegate.Execute(scene.coinButton.onClick);
			EventDelegate.Execute(scene.buyCoinsDialogScript.row1BuyBtn.onClick);
		}
		// No server reply is awaited, so a fixed 30 frames stand in for the time a credit would
		// take.
		game.RunFrames(30);
		Assert.Equal("1000", scene.coinsLabel.text);
		Assert.Equal(1000, user.Money);
		Assert.Empty(user.Orders);
		Assert.Equal(fish, user.Birds.Count);
		// An unpaid offer stays available.
		Assert.Equal(offer, scene.specialOfferBtn.gameObject.activeSelf);
	}

	[Fact]
	public void PaidCoinsAreCheckedByTheServerAndCredited()
	{
		using var game = Game.Known(out _);
		GameScene scene = game.EnterGameScene();
		User user = game.Server.State.Users.Values.Single();
		EventDelegate.Execute(scene.coinButton.onClick);
		// The second coin pack gives 6000 coins.
		Assert.Equal("6000", scene.buyCoinsDialogScript.row2CoinLabel.text);
		// Only this purchase is paid, with order id order-1.
		Unibiller.testPaysNext = Receipt("order-1");
		EventDelegate.Execute(scene.buyCoinsDialogScript.row2BuyBtn.onClick);
		// The coin dialog closes as soon as the purchase is paid; the coins follow after the
		// server's check.
		Assert.False(scene.buyCoinsDialogScript.IsOpen);
		game.RunUntil(() => scene.coinsLabel.text == "7000", "the coins");
		// Ten more frames make sure the label is not credited twice.
		game.RunFrames(10);
		Assert.Equal(7000, user.Money);
		Assert.Equal("7000", scene.coinsLabel.text);

		// The same order again: the server has seen it (exist 1), nothing more is credited.
		Unibiller.testPaysNext = Receipt("order-1");
		EventDelegate.Execute(scene.coinButton.onClick);
		EventDelegate.Execute(scene.buyCoinsDialogScript.row2BuyBtn.onClick);
		// The repeated order gets no reply that credits, so frames are run and the totals checked
		// unchanged.
		game.RunFrames(30);
		Assert.Equal(7000, user.Money);
		Assert.Equal("7000", scene.coinsLabel.text);
	}

	[Fact]
	public void APaidSpecialOfferGivesItsCoinsFishAndTheme()
	{
		using var game = Game.Known(out _, Offer);
		GameScene scene = game.EnterGameScene();
		User user = game.Server.State.Users.Values.Single();
		Assert.True(scene.specialOfferBtn.gameObject.activeSelf);
		string left = scene.specialOfferTimeLbl.text;
		// The offer's time-left label updates while frames run.
		game.RunFrames(31);
		Assert.NotEqual(left, scene.specialOfferTimeLbl.text);
		scene.specialOfferDialog.Show();
		Assert.Equal("50%\nOFF", scene.specialOfferDialog.percent.text);
		Unibiller.testPaysNext = Receipt("order-2");
		scene.specialOfferDialog.BuyOffer();
		// 1000 coins plus the offer's 5000, theme 3 and fish 101 placed in the inventory.
		game.RunUntil(() => user.Money == 6000 && user.Themes.Contains("3") && user.Birds.Any(b => b.FishId == "101" && b.InInventory), "the offer's rewards");
		game.RunFrames(10);
		Assert.Equal("6000", scene.coinsLabel.text);
		Assert.False(scene.specialOfferDialog.IsOpen);
		// Once bought, the offer dialog closes and its button is hidden.
		Assert.False(scene.specialOfferBtn.gameObject.activeSelf);
		Assert.Contains(ShopDataManager.GetInstance().inventoryBirds.OfType<data.BirdData>(), b => b.birdId == "101");
	}

	[Fact]
	public void AFeatherOfferIsPaidOnce()
	{
		using var game = Game.Known(out _, (s, u) => u.Offers.Add(new GameServer.Offer { Feathers = 30, Currency = "feather", Price = 20, DiscountPrice = 15, EndsAt = s.Now + 3600 }));
		GameScene scene = game.EnterGameScene();
		User user = game.Server.State.Users.Values.Single();
		scene.specialOfferDialog.Show();
		scene.specialOfferDialog.BuyOffer();
		// Feather offers are paid from feathers on the client at once, with no receipt: 20 - 15 +
		// 30 gives 35.
		Assert.Equal("35", scene.feathersLabel.text);
		// The offer must also end on the server, so it cannot be bought again.
		game.RunUntil(() => ActionManager.getInstanse().sendingFeather == 0 && !user.Offers.Any(o => o.EndsAt > game.Server.State.Now), "the offer paid and ended");
		game.RunFrames(10);
		Assert.Equal(20 - 15 + 30, user.Feather);
		Assert.Equal("35", scene.feathersLabel.text);
	}

	[Fact]
	public void AWatchedVideoGivesFeathers()
	{
		using var game = Game.Known(out _);
		GameScene scene = game.EnterGameScene();
		User user = game.Server.State.Users.Values.Single();
		// Marks a video ad as ready, which shows the free feathers button.
		Vungle.MakeAdReady();
		game.RunUntil(() => scene.getFreeSeastarBtn.gameObject.activeSelf, "the free feathers button");
		EventDelegate.Execute(scene.featherButton.onClick);
		Assert.True(scene.buyFeathersDialog.videoRow.activeSelf);
		scene.buyFeathersDialog.WatchVideo();
		// The video's reward shows at once, 22 feathers from the starting 20, and the free button
		// hides.
		Assert.Equal("22", scene.feathersLabel.text);
		Assert.False(scene.getFreeSeastarBtn.gameObject.activeSelf);
		game.RunUntil(() => user.Feather == 22, "the feathers synced");
	}

	[Fact]
	public void TheAdIconsDialogSendsThePlayerAndRewardsThem()
	{
		using var game = Game.Known(out _);
		GameScene scene = game.EnterGameScene();
		User user = game.Server.State.Users.Values.Single();
		// The ad icon appears only after its data is ready.
		game.RunUntil(() => AdManager.GetInstance().adIcon?.ready == true, "the ad icon");
		AdIconScript icon = AdManager.GetInstance().adIcon;
		icon.gameObject.SendMessage("OnMouseDown");
		Assert.True(AdDialogScript.instance.IsOpen);
		AdDialogScript.instance.PlayNow();
		// Playing the ad stores its app id in PlayerPrefs, which the reward is then matched
		// against.
		Assert.Equal("1", PlayerPrefs.GetString(AdManager.AD_APP_ID));
		// The server records rewarded ad 1 and credits the feathers; the icon is then removed.
		game.RunUntil(() => user.RewardedAds.Contains(1) && user.Feather == 22, "the ad's reward");
		Assert.Null(AdManager.GetInstance().adIcon);
	}
}
