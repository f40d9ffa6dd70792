/*
 * Tests the store, airplane select, offers and billing through the game's own screens. Each test
 * boots with Start, builds UI by hand through BuildUi or OpenAirplaneSelect with private fields
 * set by reflection, and reads results through Get and through the console output captured in the
 * constructor. AMenu.hide_something_ctr changes the purchase path: while false, buys only log
 * AMenu.showIAPDialog; while true, the in-game popups and processing indicator run. PaidBilling
 * makes billing answer by invoking GoogleIABManager's private static event delegates directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Framework;
using Player;
using UnityEngine;
using Xunit;
using static Game.Tests.LevelScene;

namespace Game.Tests
{
	public class StoreTests : IDisposable
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		/// <summary>
		/// Takes all console output for the test, which Log returns for text assertions.
		/// </summary>
		readonly StringWriter _log = new StringWriter();
		/// <summary>
		/// Kept to restore console output in Dispose.
		/// </summary>
		readonly TextWriter _console = Console.Out;
		/// <summary>
		/// Host serving, set by Start or by a test, and disposed after the game has quit.
		/// </summary>
		IDisposable _served;
		/// <summary>
		/// Controller of the UI built last; OpenAirplaneSelect clears it and waits for the next
		/// build to set it again.
		/// </summary>
		ScreenController _screens;
		TopBarController _topBar;

		/// <summary>
		/// xUnit creates the class once per test, so each test gets its own capture and a cleared
		/// flag.
		/// </summary>
		public StoreTests()
		{
			Console.SetOut(_log);
			AMenu.hide_something_ctr = false;
		}

		/// <summary>
		/// Quits before restoring the console and stopping the hosts, so any output produced while
		/// quitting is still captured.
		/// </summary>
		public void Dispose()
		{
			Boot.Quit();
			AMenu.hide_something_ctr = false;
			Console.SetOut(_console);
			if (_served != null)
			{
				_served.Dispose();
			}
		}

		// Boots the game; with readyPlanes, the bundle host serves them and they are downloaded first.
		void Start(params string[] readyPlanes)
		{
			// Hosts are served only when a download is asked for.
			if (readyPlanes.Length > 0)
			{
				_served = ServerTestSupport.ServeGameHosts();
			}
			ServerTestSupport.BootInNewFolder();
			new GameObject("MusicContainer").AddComponent<MusicContainer>(); // clears the quitting flag an earlier test's quit left
			// Each plane gets a registered hangar prefab named __<name>Hangar with fixed stats;
			// the handling of 0.7 is what the select screen's bar shows.
			foreach (string name in new[] { "Airplane1", "Airplane2", "Airplane3", "Airplane4", "Glider" })
			{
				GameObject hangar = EngineHost.CreatePrefab("__" + name + "Hangar");
				HangarAirplane stats = hangar.AddComponent<HangarAirplane>();
				Set(stats, "_maxSpeed", 0.5f);
				Set(stats, "_handling", 0.7f);
				Set(stats, "_weight", 0.3f);
				AssetBundle.RegisterAsset(hangar.name, hangar);
			}
			foreach (string name in readyPlanes)
			{
				Plane(name).Request();
			}
			// Waits until the map is loaded, no scene change is running, Airplane1 is ready and
			// every requested plane has downloaded.
			Assert.True(ServerTestSupport.RunFramesUntil(() => Application.loadedLevelName == "Map" && !AutoLoadSingleton<App>.Instance.ChangingScene
				&& Plane("Airplane1").IsReady && readyPlanes.All(p => Plane(p).IsReady)));
		}

		[Fact]
		public void AirplaneSelectListsTheMissionsAirplanesAndPreviewsOneWithItsStatsAndInfoPopups()
		{
			Start();
			AirplaneSelectUIController select = OpenAirplaneSelect(Mission(0, 1));
			AirplaneButton[] buttons = ListButtons(select);

			// Mission (0, 1) lists Airplane1 and Airplane3, with the owned Airplane1 preselected
			// and equippable.
			Assert.Equal(new[] { "Airplane1", "Airplane3" }, buttons.Select(b => Get<AirplaneData>(b, "_airplane").name));
			Assert.True(Get<GameObject>(buttons[0], "_ownedGroup").activeSelf);
			Assert.True(Get<GameObject>(select, "_equipButton").activeSelf);
			Assert.Equal(0.7f, Get<UIProgressBar>(select, "_handlingBar").value);
			Assert.Equal("6", Get<UILabel>(select, "_seatsLabel").text);
			// Clicking Airplane3 makes it the plane whose download status is shown, without
			// opening the info window.
			UICamera.Click(buttons[1].gameObject);
			Assert.False(Get<GameObject>(select, "_infoWindow").activeSelf);
			Assert.Same(Plane("Airplane3"), Get<AirplaneDownloadStatus>(select, "_airplaneDownloadStatus").SelectedAirplane);

			// With the flag set, mission (0, 0) also lists Airplane4, whose powerup and lottery
			// icons open the info popup with their texts.
			AMenu.hide_something_ctr = true;
			AirplaneButton lotteryPlane = ButtonOf(ListButtons(OpenAirplaneSelect(Mission(0, 0))), "Airplane4");
			Assert.True(Get<GameObject>(lotteryPlane, "_powerupThumbnail").activeSelf);
			lotteryPlane.PowerupThumbnailPressed();
			Assert.True(Screen<InfoPopupScreen>().IsActive());
			Assert.Equal("PowerUpPopUpTitle", Get<UILabel>(Screen<InfoPopupScreen>(), "_title").text);
			lotteryPlane.LotteryIconPressed();
			Assert.Equal("LotteryPopUpMsg", Get<UILabel>(Screen<InfoPopupScreen>(), "_description").text);

			// The first screen, left while Airplane3 was downloading, spawns nothing once the download ends.
			Assert.Single(UnityEngine.Object.FindObjectsOfType<HangarAirplane>());
			// Serving starts only now, so Airplane3 downloads after the first select screen was
			// left.
			_served = ServerTestSupport.ServeGameHosts();
			Plane("Airplane3").Request();
			Assert.True(ServerTestSupport.RunFramesUntil(() => Plane("Airplane3").IsReady));
			EngineHost.Frame();
			Assert.Single(UnityEngine.Object.FindObjectsOfType<HangarAirplane>());
		}

		[Fact]
		public void EquipTakesTheSelectedAirplaneIntoTheProfileAndStartsTheMission()
		{
			Start("Glider");
			AirplaneSelectUIController select = OpenAirplaneSelect(Mission(0, 0));
			UICamera.Click(ButtonOf(ListButtons(select), "Airplane1").gameObject);
			// Overwritten first so the assertion shows that equipping replaces it with the clicked
			// plane.
			App.User.SelectedAirplane = Plane("Airplane2");

			select.EquipAirplane();
			Assert.Same(Plane("Airplane1"), App.User.SelectedAirplane);
			// Equipping for mission (0, 0) loads Region1Mission1.
			Assert.True(ServerTestSupport.RunFramesUntil(() => Application.loadedLevelName == "Region1Mission1" && !AutoLoadSingleton<App>.Instance.ChangingScene));

			// With the Glider owned and selected, mission (0, 0) hides the equip button and labels
			// the missions button with the unlock text; Freeflight allows it.
			App.User.Inventory.Add(Plane("Glider"));
			App.User.SelectedAirplane = Plane("Glider");
			select = OpenAirplaneSelect(Mission(0, 0));
			Assert.False(Get<GameObject>(select, "_equipButton").activeSelf);
			Assert.Equal("AirplaneSelectUnlocksOn", Get<GameObject>(select, "_specificMissionsButton").GetComponentInChildren<UILabel>().text);
			select = OpenAirplaneSelect(Data<MissionData>("Freeflight"));
			Assert.True(Get<GameObject>(select, "_equipButton").activeSelf);
			select.EquipAirplane();
			Assert.True(ServerTestSupport.RunFramesUntil(() => Application.loadedLevelName == "Freeflight"));
		}

		[Fact]
		public void BuyingAnAirplaneWithCoinsTakesItsPriceOrShowsThePayDialog()
		{
			Start("Airplane2");
			AirplaneSelectUIController select = OpenAirplaneSelect(Mission(0, 0));
			UICamera.Click(ButtonOf(ListButtons(select), "Airplane2").gameObject);
			BuyButton buy = Get<BuyButton>(select, "_buyButton");
			Assert.True(buy.gameObject.activeSelf);
			// Formatted with N0 like the label, so the comparison holds in any culture.
			Assert.Equal(5000.ToString("N0"), Get<UILabel>(buy, "_price").text);

			// One coin short: with the flag false only the IAP dialog is logged; with it true the
			// coins popup opens; either way nothing is bought.
			App.User.SoftCurrency = 4999;
			buy.ButtonPress();
			Assert.Contains("AMenu.showIAPDialog", Log());
			Assert.False(Screen<CoinsPopUp>().IsActive());
			AMenu.hide_something_ctr = true;
			buy.ButtonPress();
			Assert.True(Screen<CoinsPopUp>().IsActive());
			AMenu.hide_something_ctr = false;
			Assert.False(App.User.Inventory.Contains(Plane("Airplane2")));

			// 6000 minus the 5000 price leaves 1000, the plane becomes owned and equippable, and
			// the savegame is written.
			App.User.SoftCurrency = 6000;
			buy.ButtonPress();
			Assert.Equal(1000, App.User.SoftCurrency);
			Assert.True(App.User.Inventory.Contains(Plane("Airplane2")));
			Assert.True(Get<GameObject>(select, "_equipButton").activeSelf);
			Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "savegame")));
		}

		[Fact]
		public void InAppItemsGoThroughThePayDialogAndTheUnpaidBillingGrantsNothing()
		{
			Start();
			OpenAirplaneSelect(Mission(0, 0));
			Screen<StoreBoxScreen>().Show();
			// First card of the store's coinItems array, which OpenAirplaneSelect filled with one
			// CoinsPack1 card.
			Component card = Get<Array>(Screen<StoreBoxScreen>(), "coinItems").GetValue(0) as Component;
			card.SendMessage("Buy");
			Assert.Contains("AMenu.showIAPDialog", Log());
			Assert.False(Indicator().gameObject.activeSelf);

			// With the flag set, the buy shows the processing indicator; billing was never opened,
			// so it reports PURCHASESDISABLED and closes within 3 seconds, granting nothing.
			AMenu.hide_something_ctr = true;
			card.SendMessage("Buy");
			Assert.True(Indicator().gameObject.activeSelf);
			EngineHost.RunFrames(2);
			Assert.Equal("PURCHASESDISABLED", Get<UILabel>(Indicator(), "_purchaseMessage").text);
			EngineHost.RunSeconds(3f);
			Assert.False(Indicator().gameObject.activeSelf);
			Assert.Equal(0, App.User.SoftCurrency);
			Assert.False(App.User.Buyer);
		}

		[Fact]
		public void WithBillingPaidTheStoreGrantsCoinsAnAirplaneAndAPackage()
		{
			Start();
			PaidBilling.Open();
			AMenu.hide_something_ctr = true;
			List<Store.BuyResult> results = new List<Store.BuyResult>();

			// The coins pack is consumable: paying grants 5000 coins and marks the user as a
			// buyer.
			App.Store.Buy(Data<StoreItem>("CoinsPack2StoreItem"), results.Add);
			PaidBilling.Pay("coins.pack2");
			Assert.Equal(5000, App.User.SoftCurrency);
			Assert.True(App.User.Buyer);
			// 2.5 seconds is how long the restore test below waits before the processing indicator
			// is gone.
			EngineHost.RunSeconds(2.5f);

			App.Store.Buy(Plane("Airplane3").StoreItem, results.Add);
			PaidBilling.Pay("airplane3");
			// Buying an airplane also selects it.
			Assert.Same(Plane("Airplane3"), App.User.SelectedAirplane);
			EngineHost.RunSeconds(2.5f);

			// Builds a UI whose only screen is a starter pack screen with one StarterPackage card.
			BuildUi(root => Card(Fill(Child(root.transform, "Starter").AddComponent<StarterPackScreen>()), "packItems", typeof(PackageCard), "StarterPackage"), typeof(InfoPopupScreen));
			StarterPackScreen starter = UnityEngine.Object.FindObjectOfType<StarterPackScreen>();
			int packsBought = 0;
			starter.EventBoughtPack += () => packsBought++;
			// Reactivated after the handler is attached.
			starter.gameObject.SetActive(false);
			starter.gameObject.SetActive(true);
			Get<PackageCard[]>(starter, "packItems")[0].Buy();
			PaidBilling.Pay("starter.package");
			EngineHost.RunSeconds(2.5f);
			// Only the two Store.Buy calls report into results; the pack goes through its card.
			Assert.Equal(new[] { Store.BuyResult.Succeeded, Store.BuyResult.Succeeded }, results);
			// The starter package grants Airplane4 and 5000 coins (10000 in all), sets the
			// special-pack key, closes its screen and raises EventBoughtPack once.
			Assert.True(App.User.Inventory.Contains(Plane("Airplane4")));
			Assert.Equal(10000, App.User.SoftCurrency);
			Assert.Equal(1, PlayerPrefs.GetInt(Notifications.SpecialPackBoughtSaveKey));
			Assert.False(starter.gameObject.activeSelf);
			Assert.Equal(1, packsBought);
		}

		[Fact]
		public void OffersRenewAfterSixHoursWithinTheCoinBandAndDiscountThePriceOnlyWhileCurrent()
		{
			Start();
			AirplaneStoreItem plane2 = (AirplaneStoreItem)Plane("Airplane2").StoreItem;
			Assert.Empty(App.Offers.OffersList);
			App.User.SoftCurrency = 2000;
			// Resuming with a fresh offer period leaves the list empty.
			EngineHost.ApplicationPause(false);
			Assert.Empty(App.Offers.OffersList);

			// Moving the offer start seven hours back lets the next resume renew the offers.
			PlayerPrefs.SetString("OfferStartTime", DateTime.UtcNow.AddHours(-7).ToString("o"));
			EngineHost.ApplicationPause(false);
			Assert.Equal(new[] { plane2 }, App.Offers.OffersList);
			// Airplane2 is offered at 3750 instead of 5000, its id is stored under Offer1 and the
			// coins at the start under OfferStartCoins.
			Assert.Equal(3750, plane2.SoftCurrencyCost);
			Assert.Equal("airplane-2", PlayerPrefs.GetString("Offer1"));
			Assert.Equal(2000, PlayerPrefs.GetInt("OfferStartCoins"));
			// CanBuy checks the discounted price: 2000 coins fail and 3750 are enough.
			Assert.Equal(Store.BuyResult.FailedNotEnoughCurrency, App.Store.CanBuy(plane2));
			App.User.SoftCurrency = 3750;
			Assert.Equal(Store.BuyResult.Succeeded, App.Store.CanBuy(plane2));

			// At 100000 coins the renewal offers nothing, the price returns to 5000, and buying
			// takes exactly that.
			App.User.SoftCurrency = 100000;
			PlayerPrefs.SetString("OfferStartTime", DateTime.UtcNow.AddHours(-7).ToString("o"));
			EngineHost.ApplicationPause(false);
			Assert.Empty(App.Offers.OffersList);
			Assert.Equal(5000, plane2.SoftCurrencyCost);
			App.Store.Buy(plane2, result => Assert.Equal(Store.BuyResult.Succeeded, result));
			Assert.Equal(95000, App.User.SoftCurrency);
		}

		[Fact]
		public void TheOneTimeOfferSellsTheClosestAirplaneAtItsDiscountForCoins()
		{
			Start("Airplane2");
			BuildUi(root =>
			{
				OneTimeOfferScreen offer = root.GetComponentsInChildren<OneTimeOfferScreen>(true)[0];
				// Two candidate offers, for Airplane2 and Airplane4, each with a model scale of 1.
				Set(offer, "_possibleOffers", new[] { "Airplane2StoreItem", "Airplane4StoreItem" }.Select(name =>
				{
					OneTimeOfferScreen.Offer o = new OneTimeOfferScreen.Offer();
					Set(o, "_storeItem", DataLoader.Load(name));
					Set(o, "_modelScale", 1f);
					return o;
				}).ToList());
			}, typeof(OneTimeOfferScreen), typeof(InfoPopupScreen), typeof(StoreBoxScreen), typeof(MissionSelectController));
			OneTimeOfferScreen screen = Screen<OneTimeOfferScreen>();
			App.User.SoftCurrency = 900;
			// With 900 coins an offer is found, priced at 1000 and labelled 80%.
			Assert.True(screen.FindOffer());
			screen.Show();
			Assert.Equal(1000.ToString("N0"), Get<UILabel>(screen, "_price").text);
			Assert.Equal("80%", Get<UILabel>(screen, "_percentage").text);
			// A second Show spawns no second model at the spawn point.
			screen.Show();
			EngineHost.Frame();
			Assert.Single(Get<Transform>(screen, "_spawnPoint").GetComponentsInChildren<HangarAirplane>(true));

			// At 900 coins the button opens the info popup instead of buying; at 1000 it buys
			// Airplane2 and leaves 0 coins.
			screen.ButtonPressed();
			Assert.True(Screen<InfoPopupScreen>().IsActive());
			Assert.False(App.User.Inventory.Contains(Plane("Airplane2")));
			App.User.SoftCurrency = 1000;
			screen.ButtonPressed();
			Assert.True(App.User.Inventory.Contains(Plane("Airplane2")));
			Assert.Equal(0, App.User.SoftCurrency);
		}

		[Fact]
		public void TheDiscountStoreCardsShowTheirAirplanesAndBuyThroughTheStore()
		{
			Start();
			BuildUi(root =>
			{
				DiscountStoreScreen store = root.GetComponentsInChildren<DiscountStoreScreen>(true)[0];
				// Three cards, twelve planes cycling Airplane3, Airplane2, Airplane4, and six
				// one-pixel textures.
				Set(store, "Items", Enumerable.Range(0, 3).Select(i => Fill(Child(store.transform, "Card" + i).AddComponent<DiscountCard>())).ToArray());
				Set(store, "_planes", Enumerable.Range(0, 12).Select(i => Plane(new[] { "Airplane3", "Airplane2", "Airplane4" }[i % 3]).StoreItem).Cast<AirplaneStoreItem>().ToArray());
				Set(store, "_planeTextures", Enumerable.Range(0, 6).Select(i => (Texture)new Texture2D(1, 1)).ToArray());
			}, typeof(DiscountStoreScreen), typeof(InfoPopupScreen), typeof(MissionSelectController));
			DiscountStoreScreen screen = Screen<DiscountStoreScreen>();
			// In this state card 0 shows 50% and card 1 shows Airplane3 with PopupButtonGetIt as
			// its price label.
			screen.setDiscount(false);
			DiscountCard[] cards = Get<DiscountCard[]>(screen, "Items");
			Assert.Equal("50%", Get<UILabel>(cards[0], "_discountLabel").text);
			Assert.Equal("Airplane3", Get<UILabel>(cards[1], "_aiplaneName").text);
			Assert.Equal("PopupButtonGetIt", Get<UILabel>(cards[1], "_realPrice").text);

			// Card 1's buy only logs the IAP dialog; with 5000 coins card 0's buy grants Airplane2
			// and closes the screen.
			cards[1].Buy();
			Assert.Contains("AMenu.showIAPDialog", Log());
			Assert.False(App.User.Inventory.Contains(Plane("Airplane3")));
			App.User.SoftCurrency = 5000;
			cards[0].Buy();
			Assert.True(App.User.Inventory.Contains(Plane("Airplane2")));
			Assert.False(screen.gameObject.activeSelf);
		}

		[Fact]
		public void TheMissionFailOfferShowsTheMissionsInAppAirplaneAndTheUnlockAllDialogNeverUnlocks()
		{
			Start();
			BuildUi(root =>
			{
				WidgetFreeCoins widget = Fill(Child(root.transform, "WidgetFreeCoins").AddComponent<WidgetFreeCoins>());
				// The widget's coins label gets a SpriteIcon sibling under the same parent.
				Child(Get<UILabel>(widget, "labelButtonCoins").transform.parent, "SpriteIcon");
			}, typeof(AirplaneOffer), typeof(FreeCoinsPopUp));
			App.User.Regions.SelectedLevel = Mission(0, 1);
			AirplaneOffer offer = Screen<AirplaneOffer>();
			offer.Hide();
			// For mission (0, 1) the offer shows the mission-fail text, and its buy only logs the
			// IAP dialog.
			offer.ShowOffer();
			Assert.True(offer.IsActive());
			Assert.Equal("MissionFailOfferDesc", Get<UILabel>(offer, "_title").text);
			offer.Buy();
			Assert.Contains("AMenu.showIAPDialog", Log());
			Assert.False(App.User.Inventory.Contains(Plane("Airplane3")));

			// The unlock-all choice logs the pay dialog, but the unlock key stays 0 and Airplane1
			// is still the only plane owned.
			UnityEngine.Object.FindObjectOfType<WidgetFreeCoins>().PopupChooseMethod();
			Assert.Contains("AMenu.showDialogPay(unlock.all.aircraft)", Log());
			Assert.Equal(0, PlayerPrefs.GetInt("unlock.all.aircraft"));
			Assert.Equal(1, App.User.Inventory.GetItemsData<AirplaneData>().Count(a => App.User.Inventory.Contains(a)));
		}

		[Fact]
		public void TheStoreOpensOnTheCoinsTabWithPricesAndRestoreReportsTheFailure()
		{
			Start();
			OpenAirplaneSelect(Mission(0, 0));
			// The store opens on the coins tab, whose card shows 1000 coins; ShowPackages then
			// switches to the packages group.
			_topBar.MoreCoinsPressed();
			StoreBoxScreen store = Screen<StoreBoxScreen>();
			Assert.True(store.IsActive());
			Assert.True(Get<GameObject>(store, "_coinsGroup").activeSelf);
			Assert.False(Get<GameObject>(store, "_packagesGroup").activeSelf);
			Component card = Get<Array>(store, "coinItems").GetValue(0) as Component;
			Assert.Equal("PopupButtonGetIt", Get<UILabel>(card, "_realPrices").text);
			Assert.Equal(1000.ToString("N0"), Get<UILabel>(card, "_gameCoins").text);
			store.ShowPackages();
			Assert.True(Get<GameObject>(store, "_packagesGroup").activeSelf);

			// Without billing opened, restore shows RESTOREFAILED and the indicator is gone after
			// 2.5 seconds.
			App.Store.RestorePurchases();
			Assert.True(Indicator().gameObject.activeSelf);
			EngineHost.RunFrames(2);
			Assert.Equal("RESTOREFAILED", Get<UILabel>(Indicator(), "_purchaseMessage").text);
			EngineHost.RunSeconds(2.5f);
			Assert.False(Indicator().gameObject.activeSelf);
		}

		[Fact]
		public void PaidRestoreGrantsNonConsumablesAgainAndPricesComeFromTheProductList()
		{
			Start();
			PaidBilling.Open();
			// Open gave every SKU the price $0.99, and ProductInfo reports it.
			Assert.Equal("$0.99", App.Store.ProductInfo(Plane("Airplane3").StoreItem, 1).Price);
			App.Store.RestorePurchases();
			// An empty inventory answer reports NOTHINGTORESTORE and doesn't make the user a
			// buyer.
			PaidBilling.Raise("queryInventorySucceededEvent", new List<GooglePurchase>(), new List<GoogleSkuInfo>());
			Assert.Equal("NOTHINGTORESTORE", Get<UILabel>(Indicator(), "_purchaseMessage").text);
			Assert.False(App.User.Buyer);

			App.Store.RestorePurchases();
			// Of the two ids, only the non-consumable airplane3 is restored (ONERESTORED);
			// coins.pack1 grants no coins, but the user becomes a buyer.
			PaidBilling.Raise("queryInventorySucceededEvent", new[] { "airplane3", "coins.pack1" }.Select(PaidBilling.Purchase).ToList(), new List<GoogleSkuInfo>());
			Assert.Equal("ONERESTORED", Get<UILabel>(Indicator(), "_purchaseMessage").text);
			Assert.True(App.User.Inventory.Contains(Plane("Airplane3")));
			Assert.Equal(0, App.User.SoftCurrency);
			Assert.True(App.User.Buyer);
		}

		[Fact]
		public void CanBuyChecksCapacityThenCoinsAndUnregisteredItemsThrow()
		{
			Start();
			App.User.SoftCurrency = 100000;
			// Two of one airplane don't fit, and neither does one already owned.
			Assert.Equal(Store.BuyResult.FailedCantBuyApply, App.Store.CanBuy(Plane("Airplane2").StoreItem, 2));
			App.User.Inventory.Add(Plane("Airplane2"));
			Assert.Equal(Store.BuyResult.FailedCantBuyApply, App.Store.CanBuy(Plane("Airplane2")));
			Assert.Equal(Store.BuyResult.Succeeded, App.Store.CanBuy(Plane("Airplane4")));
			// Airplane4 passes at 100000 coins but fails at 11999.
			App.User.SoftCurrency = 11999;
			Assert.Equal(Store.BuyResult.FailedNotEnoughCurrency, App.Store.CanBuy(Plane("Airplane4")));
			// Airplane1 has no store item registered, so both CanBuy and Buy throw.
			Assert.Throws<ArgumentException>(() => App.Store.CanBuy(Plane("Airplane1")));
			Assert.Throws<ArgumentException>(() => App.Store.Buy(Plane("Airplane1"), r => { }));
			Assert.Equal(Store.BuyResult.Succeeded, App.Store.CanBuy(Data<StoreItem>("LotteryTicketsStoreItem"), 20));
		}

		[Fact]
		public void IapAllowsOnePendingPurchaseTimesOutAndReportsDisabledBilling()
		{
			Start();
			Iap iap = App.Store.GetComponent<Iap>();
			List<Iap.BuyResult> results = new List<Iap.BuyResult>();
			// Before Open, billing reports Disabled within two frames.
			iap.Buy(Plane("Airplane3").StoreItem.IapId, results.Add);
			EngineHost.RunFrames(2);
			Assert.Equal(new[] { Iap.BuyResult.Disabled }, results);

			PaidBilling.Open();
			iap.Buy(Plane("Airplane3").StoreItem.IapId, results.Add);
			// A second buy while the first is waiting is answered Pending at once.
			iap.Buy(Plane("Airplane3").StoreItem.IapId, results.Add);
			Assert.Equal(Iap.BuyResult.Pending, results.Last());
			// The waiting buy is still unanswered at 19 seconds and reports Timeout by 21.
			EngineHost.RunSeconds(19f);
			Assert.Equal(2, results.Count);
			EngineHost.RunSeconds(2f);
			Assert.Equal(Iap.BuyResult.Timeout, results.Last());

			iap.Buy(Data<StoreItem>("CoinsPack1StoreItem").IapId, results.Add);
			EngineHost.Frame();
			// A failed purchase with these arguments is reported as Cancelled.
			PaidBilling.Raise("purchaseFailedEvent", "User cancelled", 1);
			Assert.Equal(Iap.BuyResult.Cancelled, results.Last());
		}

		static AirplaneData Plane(string name)
		{
			// First throws when no airplane has this name.
			return App.User.Inventory.GetItemsData<AirplaneData>().First(a => a.name == name);
		}

		static T Data<T>(string name) where T : ScriptableObject
		{
			return (T)DataLoader.Load(name);
		}

		static MissionData Mission(int region, int number)
		{
			// Indexes the user's regions, then the mission within the region.
			return (MissionData)App.User.Regions[region][number];
		}

		static GameObject Child(Transform parent, string name)
		{
			GameObject child = new GameObject(name);
			child.transform.parent = parent;
			return child;
		}

		T Screen<T>() where T : UIScreen
		{
			// Reads from the controller built last, so it fails until a UI has been built.
			return _screens.GetScreen<T>();
		}

		// The scene's UI: the top bar and a screen controller holding the given screens (the first one shown).
		void BuildUi(Action<GameObject> configure, params Type[] screens)
		{
			// The root stays inactive until fields and configure are done, so every component
			// wakes fully wired.
			GameObject root = new GameObject("UI Root");
			root.SetActive(false);
			Child(root.transform, "BgBtnAdd");
			Child(root.transform, "WidgetAdCoins");
			_topBar = Fill(Child(root.transform, "TopBar").AddComponent<TopBarController>());
			_screens = Child(root.transform, "Screens").AddComponent<ScreenController>();
			foreach (Type type in screens)
			{
				GameObject screen = Child(_screens.transform, type.Name);
				screen.SetActive(type == screens[0]);
				Fill(screen.AddComponent(type));
			}
			Texture blank = new Texture2D(1, 1);
			// Store screens get a blank texture for both sprite fields.
			foreach (StoreBoxScreen store in root.GetComponentsInChildren<StoreBoxScreen>(true))
			{
				Set(store, "_selectedSpriteName", blank);
				Set(store, "_notSelectedSpriteName", blank);
			}
			if (configure != null)
			{
				configure(root);
			}
			root.SetActive(true);
		}

		/// <summary>
		/// Found by name in the game assembly; Card compares against it to choose the data field.
		/// </summary>
		static readonly Type CoinPackCardType = typeof(App).Assembly.GetType("CoinPackCard");

		/// <summary>
		/// Adds one card of the given type under owner, sets its data (_coinPacks for coin-pack
		/// cards, _packagePack otherwise), and stores it in owner's field as a one-element array.
		/// Array.CreateInstance makes the element type exactly type, so the reflection assignment
		/// matches the field's array type.
		/// </summary>
		static Component Card(Component owner, string field, Type type, string data)
		{
			Component card = Fill(Child(owner.transform, field).AddComponent(type));
			Set(card, type == CoinPackCardType ? "_coinPacks" : "_packagePack", DataLoader.Load(data));
			Array cards = Array.CreateInstance(type, 1);
			cards.SetValue(card, 0);
			Set(owner, field, cards);
			return card;
		}

		AirplaneSelectUIController OpenAirplaneSelect(MissionData mission)
		{
			if (_screens == null)
			{
				// Registered once; on each load of the AirplaneSelect scene this builds the select
				// screen, store box, coins popup and info popup.
				EngineHost.AddSceneContent("AirplaneSelect", () => BuildUi(root =>
				{
					AirplaneSelectUIController select = root.GetComponentsInChildren<AirplaneSelectUIController>(true)[0];
					// The list item prefab gets a collider so UICamera.Click can reach it, plus
					// lottery and powerup icon children.
					GameObject item = EngineHost.CreatePrefab("AirplaneListItem");
					item.AddComponent<BoxCollider2D>();
					Fill(item.AddComponent<AirplaneButton>());
					foreach (string icon in new[] { "_lotteryIcon", "_powerupThumbnail" })
					{
						GameObject go = Child(item.transform, icon);
						go.AddComponent<UIButton>();
						go.AddComponent<UITexture>();
						Set(item.GetComponent<AirplaneButton>(), icon, go);
					}
					Set(select, "_listItem", item);
					Child(Get<GameObject>(select, "_specificMissionsButton").transform, "Label").AddComponent<UILabel>();
					Card(root.GetComponentsInChildren<StoreBoxScreen>(true)[0], "coinItems", CoinPackCardType, "CoinsPack1");
					Card(root.GetComponentsInChildren<StoreBoxScreen>(true)[0], "packItems", typeof(PackageCard), "StarterPackage");
				}, typeof(AirplaneSelectUIController), typeof(StoreBoxScreen), typeof(CoinsPopUp), typeof(InfoPopupScreen)));
			}
			App.User.Regions.SelectedLevel = mission;
			// Cleared so the wait below ends only after the newly loaded scene has built its UI.
			_screens = null;
			App.GotoAirplaneSelect();
			Assert.True(ServerTestSupport.RunFramesUntil(() => _screens != null && Screen<AirplaneSelectUIController>().IsActive() && !AutoLoadSingleton<App>.Instance.ChangingScene));
			return Screen<AirplaneSelectUIController>();
		}

		AirplaneButton[] ListButtons(AirplaneSelectUIController select)
		{
			// Buttons are the AirplaneButton components under the list anchor.
			return Get<UIScrollView>(select, "_listAnchor").GetComponentsInChildren<AirplaneButton>();
		}

		static AirplaneButton ButtonOf(AirplaneButton[] buttons, string plane)
		{
			// First throws when the plane isn't listed.
			return buttons.First(b => Get<AirplaneData>(b, "_airplane").name == plane);
		}

		string Log()
		{
			return _log.ToString();
		}

		static IapProcessing Indicator()
		{
			return Get<IapProcessing>(App.Store, "_processingIndicator");
		}

		// Among the tests alone: the billing service answers paid. The stand-in's own answers are
		// silenced and its events raised as a paying store would.
		static class PaidBilling
		{
			/// <summary>
			/// The SKU list covers every store item with an IapId, using IapId[1] as product id and
			/// $0.99 as price; ownedNonConsumables become the owned purchases.
			/// </summary>
			public static void Open(params string[] ownedNonConsumables)
			{
				GameObject.Find("GoogleIABManager").SetActive(false);
				Raise("billingSupportedEvent");
				List<GoogleSkuInfo> skus = App.Store.GetItems<StoreItem>().Where(i => i.IapId != null)
					.Select(i => new GoogleSkuInfo { productId = i.IapId[1], title = i.name, price = "$0.99" }).ToList();
				Raise("queryInventorySucceededEvent", ownedNonConsumables.Select(Purchase).ToList(), skus);
			}

			public static GooglePurchase Purchase(string productId)
			{
				// Ids starting with coins are consumable; every other id is non-consumable.
				return new GooglePurchase { productId = productId, developerPayload = productId.StartsWith("coins") ? "consume" : "nonconsume" };
			}

			public static void Raise(string billingEvent, params object[] args)
			{
				// Reads the private static delegate behind the event; when nothing is subscribed
				// there is nothing to invoke, and args must match the delegate's parameters.
				Delegate handler = (Delegate)typeof(GoogleIABManager).GetField(billingEvent, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
				if (handler != null)
				{
					handler.DynamicInvoke(args);
				}
			}

			// Answers the purchase Iap asks for on the next frame, as the store does when the user pays.
			public static void Pay(string productId)
			{
				EngineHost.Frame();
				GooglePurchase purchase = Purchase(productId);
				// Consumables are reported bought and then consumed; non-consumables first appear
				// in an inventory answer that lists their SKU, then are reported bought.
				if (purchase.developerPayload == "consume")
				{
					Raise("purchaseSucceededEvent", purchase);
					Raise("consumePurchaseSucceededEvent", purchase);
				}
				else
				{
					Raise("queryInventorySucceededEvent", new List<GooglePurchase>(), new List<GoogleSkuInfo> { new GoogleSkuInfo { productId = productId } });
					Raise("purchaseSucceededEvent", purchase);
				}
			}
		}

		[Fact]
		public void APackCanBeBoughtOnlyInAQuantityWhoseItemsAllFit()
		{
			Start();
			ItemPackData.PackItem entry = new ItemPackData.PackItem();
			Set(entry, "_item", Plane("Airplane2"));
			Set(entry, "_amount", 1);
			ItemPackData pack = ScriptableObject.CreateInstance<ItemPackData>();
			// A pack holding one Airplane2, sold through a store item made on the spot.
			Set(pack, "_items", new List<ItemPackData.PackItem> { entry });
			StoreItem storeItem = ScriptableObject.CreateInstance<StoreItem>();
			Set(storeItem, "_item", pack);

			// One pack fits, two don't, since both CanBuy and the inventory's CanAdd reject a
			// second copy of the airplane.
			Assert.Equal(Store.BuyResult.Succeeded, App.Store.CanBuy(storeItem, 1));
			Assert.Equal(Store.BuyResult.FailedCantBuyApply, App.Store.CanBuy(storeItem, 2));
			Assert.False(App.User.Inventory.CanAdd(pack, 2));
		}
	}
}
