/*
 * Connects the game to Unity IAP, routes purchase requests to the store and grants the rewards for
 * what is bought. Start begins store initialization unless the static controller is already set,
 * settles any delivery payouts owed since the last stamp, and starts a coroutine. That coroutine
 * waits for initialization, reapplies owned items from receipts and fills the UI price labels. The
 * store controller and extension provider are static and are set only in OnInitialized, and
 * IsInitialized needs both. Each recognized purchase grants its reward, adds a bonus 50x chip on
 * every purchase after the first (tracked by the "BoughtOnce" preference), then saves and returns
 * Complete.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.UI;
using System;

public class Purchaser : MonoBehaviour, IStoreListener
{
	/// <summary>
	/// Store product ids, registered with the builder and matched by ordinal comparison in
	/// ProcessPurchase and against receipt product ids, so each must equal the store's id exactly.
	/// </summary>
	public static string
		Product_Dollars1700 = "dollars_1700",
		Product_Dollars20000 = "dollars_20000",
		Product_Dollars300 = "dollars_300",
		Product_Dollars3600 = "dollars_3600",
		Product_Dollars800 = "dollars_800",
		Product_Dollars9500 = "dollars_9500",

		Product_GrandOffer_1 = "grand_offer_1",
		Product_GrandOffer_2 = "grand_offer_2",


		Product_x2OfflineForever = "x2_offline_forever",
		Product_x2IncomeForever = "online_offline_forever",
		Product_DailyDelivery = "everyday_100",
		Product_PremiumDelivery = "everyday_300";

	private static string
		kProductNameAppleSubscription = "com.unity3d.subscription.new",
		kProductNameGooglePlaySubscription = "com.unity3d.subscription.original";

	/// <summary>
	/// Static, so a Purchaser created later reuses a connection that already exists; Start checks
	/// this before initializing again.
	/// </summary>
	private static IStoreController m_StoreController;          // The Unity Purchasing system.
	private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

	/// <summary>
	/// Assigned in Awake, so it refers to whichever Purchaser awoke most recently.
	/// </summary>
	public static Purchaser instance { get; set; }
	void Awake()
	{
		instance = this;
	}
	void Start()
	{
		if (m_StoreController == null)
		{
			// Begin to configure our connection to Purchasing
			InitializePurchasing();
		}
		// Runs whatever the store state is, because delivery payouts depend only on the saved
		// timestamps and day counters.
		CheckDailyDelivery();
		StartCoroutine(DelayedTextChanger());
	}
	/// <summary>
	/// Polls once per second for up to 15 ticks, leaving early once initialized, then waits one
	/// more second. If the store is still not ready, nothing is restored and the price labels keep
	/// their current text.
	/// </summary>
	private IEnumerator DelayedTextChanger()
	{
		yield return null;
		double timer = 0;
		while (timer < 15)
		{
			yield return new WaitForSeconds(1);
			timer++;
			if (IsInitialized())
				break;
		}
		yield return new WaitForSeconds(1);
		if (IsInitialized())
		{
			// In debug mode owned items are not reapplied from receipts, but the prices below are
			// still filled.
			if (PersistData.instance.debug == false)
			{
				foreach (var item in m_StoreController.products.all)
				{

					// The product id is read from the parsed receipt JSON rather than from the
					// product definition.
					GooglePurchaseData googlePurchaseData = new GooglePurchaseData(item.receipt);

					if (item.hasReceipt)
					{
						if (googlePurchaseData.json.productId == Product_x2OfflineForever)
						{
							Debug.Log("PRODUKTAS x2 OFFLINE");
							GameHandler.instance.SetOfflineX2Booster(2);
							GameUI.instance.turnOffline[4].SetActive(false);
							GameUI.instance.offlineIdleHave.SetActive(true);
						}
						if (googlePurchaseData.json.productId == Product_x2IncomeForever)
						{
							Debug.Log("PRODUKTAS x2 ONLINE/OFFLINE");
							GameUI.instance.turnOffline[3].SetActive(false);
							GameUI.instance.turnOffline[4].SetActive(false);
							GameUI.instance.idleHave.SetActive(true);
							GameUI.instance.offlineIdleHave.SetActive(true);
							// Boosters are set only when the income booster is not already 2, so a
							// relaunch does not set them again.
							if (GameHandler.instance.GameDataInHandler.IncomeX2Booster != 2)
							{
								GameHandler.instance.Setx2IncomeBooster(2);
								GameHandler.instance.SetOfflineX2Booster(2);
							}
						}
						if (googlePurchaseData.json.productId == Product_DailyDelivery)
						{
							Debug.Log("DAILY DELIVERY");
							GameUI.instance.turnOffline[9].GetComponent<Button>().interactable = false;
							// A subscription receipt restarts the 6-day counter only after the
							// previous run is used up. For example, DaysLeft 0 becomes 6, while
							// DaysLeft 3 stays 3.
							if (GameHandler.instance.GameDataInHandler.DaysLeftDailyDelivery <= 0)
							{
								GameHandler.instance.SetDaysLeftDailyDelivery(6);
							}
						}
						if (googlePurchaseData.json.productId == Product_PremiumDelivery)
						{
							Debug.Log("PREMIUM DELIVERY");
							GameUI.instance.turnOffline[8].GetComponent<Button>().interactable = false;
							if (GameHandler.instance.GameDataInHandler.DaysLeftPremiumDelivery <= 0)
							{
								GameHandler.instance.SetDaysLeftPremiumDelivery(6);
							}
						}
					}
				}
			}
			// Label mapping to note: priceGrandOffer shows GrandOffer_1, priceStarterOffer shows
			// GrandOffer_2, and price850 shows the dollars_800 product.
			GameUI.instance.priceGrandOffer.text = m_StoreController.products.WithID(Product_GrandOffer_1).metadata.localizedPriceString;
			GameUI.instance.priceStarterOffer.text = m_StoreController.products.WithID(Product_GrandOffer_2).metadata.localizedPriceString;

			GameUI.instance.price300.text = m_StoreController.products.WithID(Product_Dollars300).metadata.localizedPriceString;
			GameUI.instance.price850.text = m_StoreController.products.WithID(Product_Dollars800).metadata.localizedPriceString;
			GameUI.instance.price1700.text = m_StoreController.products.WithID(Product_Dollars1700).metadata.localizedPriceString;
			GameUI.instance.price3600.text = m_StoreController.products.WithID(Product_Dollars3600).metadata.localizedPriceString;
			GameUI.instance.price9500.text = m_StoreController.products.WithID(Product_Dollars9500).metadata.localizedPriceString;
			GameUI.instance.price20000.text = m_StoreController.products.WithID(Product_Dollars20000).metadata.localizedPriceString;

			GameUI.instance.price2xIncome.text = m_StoreController.products.WithID(Product_x2IncomeForever).metadata.localizedPriceString;
			GameUI.instance.price2xOffline.text = m_StoreController.products.WithID(Product_x2OfflineForever).metadata.localizedPriceString;
			GameUI.instance.priceDailyDelivery.text = m_StoreController.products.WithID(Product_DailyDelivery).metadata.localizedPriceString;
			GameUI.instance.pricePremiumDelivery.text = m_StoreController.products.WithID(Product_PremiumDelivery).metadata.localizedPriceString;
		}
	}
	/// <summary>
	/// For each delivery subscription, when the stored stamp's day differs from today, pays one
	/// credit (100 daily, 300 premium) for each elapsed day while days remain, then stamps today.
	/// Afterwards it shows the cash holders when days remain or cash is unclaimed.
	/// </summary>
	public void CheckDailyDelivery()
	{
		// Only DayOfYear is compared, so the year of the stamp plays no part.
		if (GameHandler.instance.GameDataInHandler.TimeStampDailyDelivery.DayOfYear != DateTime.Now.DayOfYear)
		{
			if (GameHandler.instance.GameDataInHandler.DaysLeftDailyDelivery > 0)
			{
				int days;
				// Same-year case: a stamp on day 40 and today day 43 give 3. Wrapped case: a stamp
				// on day 360 and today day 2 give 365 - 360 + 2 = 7.
				if(GameHandler.instance.GameDataInHandler.TimeStampDailyDelivery.DayOfYear < DateTime.Now.DayOfYear)
				{
					days = DateTime.Now.DayOfYear - GameHandler.instance.GameDataInHandler.TimeStampDailyDelivery.DayOfYear;
				}
				else
				{
					days = 365 - GameHandler.instance.GameDataInHandler.TimeStampDailyDelivery.DayOfYear + DateTime.Now.DayOfYear;
				}
				// With several days elapsed, each day pays only while the counter is above zero.
				// For example, 3 days with 2 left pays 2 × 100 and stops at 0. A single day pays
				// once, and the outer check already ensures a day is left.
				if(days > 1)
				{
					for (int i = 0; i < days; i++)
					{
						if (GameHandler.instance.GameDataInHandler.DaysLeftDailyDelivery > 0)
						{
							GameHandler.instance.RemoveDaysLeftDailyDelivery(1);
							GameHandler.instance.AddDailyDeliveryCash(100);
						}
					}
				}
				else
				{
					GameHandler.instance.RemoveDaysLeftDailyDelivery(1);
					GameHandler.instance.AddDailyDeliveryCash(100);
				}
			}
			// The stamp moves to now even when no days are left, so the next check counts from
			// today.
			GameHandler.instance.SetTimeStampDailyDelivery(DateTime.Now);
		}
		if (GameHandler.instance.GameDataInHandler.TimeStampPremiumDelivery.DayOfYear != DateTime.Now.DayOfYear)
		{
			if (GameHandler.instance.GameDataInHandler.DaysLeftPremiumDelivery > 0)
			{
				int days;
				if (GameHandler.instance.GameDataInHandler.TimeStampPremiumDelivery.DayOfYear < DateTime.Now.DayOfYear)
				{
					days = DateTime.Now.DayOfYear - GameHandler.instance.GameDataInHandler.TimeStampPremiumDelivery.DayOfYear;
				}
				else
				{
					days = 365 - GameHandler.instance.GameDataInHandler.TimeStampPremiumDelivery.DayOfYear + DateTime.Now.DayOfYear;
				}
				if (days > 1)
				{
					for (int i = 0; i < days; i++)
					{
						if (GameHandler.instance.GameDataInHandler.DaysLeftPremiumDelivery > 0)
						{
							GameHandler.instance.RemoveDaysLeftPremiumDelivery(1);
							GameHandler.instance.AddPremiumDeliveryCash(300);
						}
					}
				}
				else
				{
					GameHandler.instance.RemoveDaysLeftPremiumDelivery(1);
					GameHandler.instance.AddPremiumDeliveryCash(300);
				}
			}
			GameHandler.instance.SetTimeStampPremiumDelivery(DateTime.Now);
		}
		// deliveredButton is shared, so it is shown if either delivery has days left or cash
		// waiting.
		if (GameHandler.instance.GameDataInHandler.DaysLeftDailyDelivery > 0 || GameHandler.instance.GameDataInHandler.DailyDeliveryCash > 0)
		{
			GameUI.instance.cashHolderDaily.SetActive(true);
			GameUI.instance.deliveredButton.SetActive(true);
			GameUI.instance.cashTxtDaily.text = GameHandler.instance.GameDataInHandler.DailyDeliveryCash.ToString();
		}
		if (GameHandler.instance.GameDataInHandler.DaysLeftPremiumDelivery > 0 || GameHandler.instance.GameDataInHandler.PremiumDeliveryCash > 0)
		{
			GameUI.instance.cashHolderPremium.SetActive(true);
			GameUI.instance.deliveredButton.SetActive(true);
			GameUI.instance.cashTxtPremium.text = GameHandler.instance.GameDataInHandler.PremiumDeliveryCash.ToString();
		}
	}
	/// <summary>
	/// Returns early once both store references exist. Otherwise it registers all twelve products
	/// with their types and starts asynchronous initialization, whose result arrives in
	/// OnInitialized or OnInitializeFailed, not here.
	/// </summary>
	public void InitializePurchasing()
	{
		// If we have already connected to Purchasing ...
		if (IsInitialized())
		{
			// ... we are done here.
			return;
		}

		// Create a builder, first passing in a suite of Unity provided stores.
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

		// Eight consumables can be bought repeatedly. The two non-consumables and two
		// subscriptions are the ones whose receipts the restore loop in DelayedTextChanger reads.
		builder.AddProduct(Product_Dollars1700, ProductType.Consumable);
		builder.AddProduct(Product_Dollars20000, ProductType.Consumable);
		builder.AddProduct(Product_Dollars300, ProductType.Consumable);
		builder.AddProduct(Product_Dollars3600, ProductType.Consumable);
		builder.AddProduct(Product_Dollars800, ProductType.Consumable);
		builder.AddProduct(Product_Dollars9500, ProductType.Consumable);
		builder.AddProduct(Product_GrandOffer_1, ProductType.Consumable);
		builder.AddProduct(Product_GrandOffer_2, ProductType.Consumable);
		builder.AddProduct(Product_x2OfflineForever, ProductType.NonConsumable);
		builder.AddProduct(Product_x2IncomeForever, ProductType.NonConsumable);
		builder.AddProduct(Product_DailyDelivery, ProductType.Subscription);
		builder.AddProduct(Product_PremiumDelivery, ProductType.Subscription);

		// Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
		// and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
		UnityPurchasing.Initialize(this, builder);
	}

	/// <summary>
	/// Both references are assigned together in OnInitialized, so this turns true only after a
	/// successful initialization.
	/// </summary>
	private bool IsInitialized()
	{
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}

	/// <summary>
	/// Parameterless wrappers, one per product, each forwarding its id to BuyProductID.
	/// </summary>
	public void BuyDollars1700()
	{
		BuyProductID(Product_Dollars1700);
	}
	public void BuyDollars20000()
	{
		BuyProductID(Product_Dollars20000);
	}
	public void BuyDollars300()
	{
		BuyProductID(Product_Dollars300);
	}
	public void BuyDollars3600()
	{
		BuyProductID(Product_Dollars3600);
	}
	public void BuyDollars800()
	{
		BuyProductID(Product_Dollars800);
	}
	public void BuyDollars9500()
	{
		BuyProductID(Product_Dollars9500);
	}
	public void BuyGrandOffer1()
	{
		BuyProductID(Product_GrandOffer_1);
	}
	public void BuyGrandOffer2()
	{
		BuyProductID(Product_GrandOffer_2);
	}
	public void BuyOfflinex2Forever()
	{
		BuyProductID(Product_x2OfflineForever);
	}
	public void BuyIncomex2Forever()
	{
		BuyProductID(Product_x2IncomeForever);
	}
	public void BuyDailyDelivery()
	{
		BuyProductID(Product_DailyDelivery);
	}
	public void BuyPremiumDelivery()
	{
		BuyProductID(Product_PremiumDelivery);
	}
	/// <summary>
	/// Starts a purchase only when the store is ready and the product exists and is available. The
	/// outcome arrives later in ProcessPurchase or OnPurchaseFailed, and a refusal here is only
	/// logged.
	/// </summary>
	void BuyProductID(string productId)
	{
		// If Purchasing has been initialized ...
		if (IsInitialized())
		{
			// ... look up the Product reference with the general product identifier and the Purchasing 
			// system's products collection.
			Product product = m_StoreController.products.WithID(productId);

			// If the look up found a product for this device's store and that product is ready to be sold ... 
			if (product != null && product.availableToPurchase)
			{
				Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
				// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
				// asynchronously.
				m_StoreController.InitiatePurchase(product);
			}
			// Otherwise ...
			else
			{
				// ... report the product look-up failure situation  
				Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
			}
		}
		// Otherwise ...
		else
		{
			// ... report the fact Purchasing has not succeeded initializing yet.
			Debug.Log("BuyProductID FAIL. Not initialized.");
		}
	}

	#region IStoreListener implementation

	/// <summary>
	/// Once both references are set, IsInitialized returns true and the waiting coroutine goes on
	/// to restore items and fill prices.
	/// </summary>
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		// Purchasing has succeeded initializing. Collect our Purchasing references.
		Debug.Log("OnInitialized: PASS");

		// Overall Purchasing system, configured with products for this application.
		m_StoreController = controller;
		// Store specific subsystem, for accessing device-specific store features.
		m_StoreExtensionProvider = extensions;
	}

	/// <summary>
	/// Only logs; the references stay null, so buy calls log "Not initialized" and the price
	/// coroutine gives up after its wait.
	/// </summary>
	public void OnInitializeFailed(InitializationFailureReason error)
	{
		// Purchasing set-up has not succeeded. Check error for reason.
		Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
	}

	/// <summary>
	/// Matches the purchased id and grants its reward. Cash packs add the amount in their id;
	/// GrandOffer_2 adds 2400 and GrandOffer_1 adds 5000. The state is saved after any branch, and
	/// returning Complete tells the store that delivery is done for this transaction.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		if (String.Equals(args.purchasedProduct.definition.id, Product_Dollars1700, StringComparison.Ordinal))
		{
			GameHandler.instance.AddSuperCash(1700);
			// GetInt returns 0 when the key is absent, so the very first purchase gets no bonus
			// chip; the flag is set just after, so every later purchase gets one.
			if (PlayerPrefs.GetInt("BoughtOnce") == 1)
			{
				AddChipx50();
			}
			PlayerPrefs.SetInt("BoughtOnce", 1);
		}
		else if (String.Equals(args.purchasedProduct.definition.id, Product_Dollars20000, StringComparison.Ordinal))
		{
			GameHandler.instance.AddSuperCash(20000);
			if (PlayerPrefs.GetInt("BoughtOnce") == 1)
			{
				AddChipx50();
			}
			PlayerPrefs.SetInt("BoughtOnce", 1);
		}
		else if (String.Equals(args.purchasedProduct.definition.id, Product_Dollars300, StringComparison.Ordinal))
		{
			GameHandler.instance.AddSuperCash(300);
			if (PlayerPrefs.GetInt("BoughtOnce") == 1)
			{
				AddChipx50();
			}
			PlayerPrefs.SetInt("BoughtOnce", 1);
		}
		else if (String.Equals(args.purchasedProduct.definition.id, Product_Dollars3600, StringComparison.Ordinal))
		{
			GameHandler.instance.AddSuperCash(3600);
			if (PlayerPrefs.GetInt("BoughtOnce") == 1)
			{
				AddChipx50();
			}
			PlayerPrefs.SetInt("BoughtOnce", 1);
		}
		else if (String.Equals(args.purchasedProduct.definition.id, Product_Dollars9500, StringComparison.Ordinal))
		{
			GameHandler.instance.AddSuperCash(9500);
			if (PlayerPrefs.GetInt("BoughtOnce") == 1)
			{
				AddChipx50();
			}
			PlayerPrefs.SetInt("BoughtOnce", 1);
		}
		else if (String.Equals(args.purchasedProduct.definition.id, Product_Dollars800, StringComparison.Ordinal))
		{
			GameHandler.instance.AddSuperCash(800);
			if (PlayerPrefs.GetInt("BoughtOnce") == 1)
			{
				AddChipx50();
			}
			PlayerPrefs.SetInt("BoughtOnce", 1);
		}
		else if (String.Equals(args.purchasedProduct.definition.id, Product_GrandOffer_2, StringComparison.Ordinal))
		{
			GameHandler.instance.AddSuperCash(2400);
			if (PlayerPrefs.GetInt("BoughtOnce") == 1)
			{
				AddChipx50();
			}
			PlayerPrefs.SetInt("BoughtOnce", 1);
			// Records the offer as bought in PlayerPrefs, then hides its entry points and swaps
			// the Buy button for a check mark.
			PlayerPrefs.SetInt("GO_2", 1);
			GameUI.instance.turnOffline[1].SetActive(false);
			GameUI.instance.starterOfferIcon.SetActive(false);
			// Child lookups by name need "offerPanel", "Buy" and "checkMark" to exist in the
			// offer's hierarchy.
			GameUI.instance.specialOffers[1].transform.Find("offerPanel").transform.Find("Buy").gameObject.SetActive(false);
			GameUI.instance.specialOffers[1].transform.Find("offerPanel").transform.Find("checkMark").gameObject.SetActive(true);
			// Five rounds of three calls each, so the 10x, 4x and 2x chips with time 3600 each
			// gain 5 in amount, or start at 1 and reach 5 if new.
			for (int i = 0; i < 5; i++)
			{
				AddChip(10, 3600);
				AddChip(4, 3600);
				AddChip(2, 3600);
			}
		}
		else if (String.Equals(args.purchasedProduct.definition.id, Product_GrandOffer_1, StringComparison.Ordinal))
		{
			GameHandler.instance.AddSuperCash(5000);
			if (PlayerPrefs.GetInt("BoughtOnce") == 1)
			{
				AddChipx50();
			}
			PlayerPrefs.SetInt("BoughtOnce", 1);
			PlayerPrefs.SetInt("GO_1", 1);
			GameUI.instance.turnOffline[0].SetActive(false);
			GameUI.instance.specialOffers[0].transform.Find("offerPanel").transform.Find("Buy").gameObject.SetActive(false);
			GameUI.instance.specialOffers[0].transform.Find("offerPanel").transform.Find("checkMark").gameObject.SetActive(true);
			GameUI.instance.grandOfferIcon.SetActive(false);
			// One 50x chip with time 3600 plus ten rounds below, so the 10x, 4x and 2x chips each
			// gain 10.
			AddChip(50, 3600);
			for (int i = 0; i < 10; i++)
			{
				AddChip(10, 3600);
				AddChip(4, 3600);
				AddChip(2, 3600);
			}
		}
		else if (String.Equals(args.purchasedProduct.definition.id, Product_x2OfflineForever, StringComparison.Ordinal))
		{
			Debug.Log("X2 OFFLINE BOUGHT");
			// The permanent offline multiplier is set to 2 straight away; the restore loop
			// reapplies it on later launches from the receipt.
			GameHandler.instance.SetOfflineX2Booster(2);
			GameUI.instance.turnOffline[4].SetActive(false);
			GameUI.instance.offlineIdleHave.SetActive(true);
			GameUI.instance.specialOffers[5].transform.Find("offerPanel").transform.Find("Buy").gameObject.SetActive(false);
			GameUI.instance.specialOffers[5].transform.Find("offerPanel").transform.Find("checkMark").gameObject.SetActive(true);
			if (PlayerPrefs.GetInt("BoughtOnce") == 1)
			{
				AddChipx50();
			}
			PlayerPrefs.SetInt("BoughtOnce", 1);
		}
		else if (String.Equals(args.purchasedProduct.definition.id, Product_x2IncomeForever, StringComparison.Ordinal))
		{
			// The income product sets both multipliers, so it also covers what the offline-only
			// product grants.
			GameHandler.instance.Setx2IncomeBooster(2);
			GameHandler.instance.SetOfflineX2Booster(2);

			GameUI.instance.turnOffline[3].SetActive(false);
			GameUI.instance.offlineIdleHave.SetActive(true);
			GameUI.instance.turnOffline[4].SetActive(false);
			GameUI.instance.idleHave.SetActive(true);
			GameUI.instance.specialOffers[4].transform.Find("offerPanel").transform.Find("Buy").gameObject.SetActive(false);
			GameUI.instance.specialOffers[4].transform.Find("offerPanel").transform.Find("checkMark").gameObject.SetActive(true);
			if (PlayerPrefs.GetInt("BoughtOnce") == 1)
			{
				AddChipx50();
			}
			PlayerPrefs.SetInt("BoughtOnce", 1);
		}
		else if (String.Equals(args.purchasedProduct.definition.id, Product_DailyDelivery, StringComparison.Ordinal))
		{
			// Grants 6 future days and pays today's 100 at once. Stamping now keeps
			// CheckDailyDelivery from paying again today, so the run totals 7 payouts.
			GameHandler.instance.SetDaysLeftDailyDelivery(6);
			GameHandler.instance.SetTimeStampDailyDelivery(DateTime.Now);
			GameHandler.instance.AddDailyDeliveryCash(100);
			GameUI.instance.turnOffline[9].GetComponent<Button>().interactable = false;
			GameUI.instance.cashHolderDaily.SetActive(true);
			// Shows this payout's fixed amount; CheckDailyDelivery later writes the accumulated
			// total.
			GameUI.instance.cashTxtDaily.text = "100";
			GameUI.instance.specialOffers[3].transform.Find("offerPanel").transform.Find("Buy").gameObject.SetActive(false);
			GameUI.instance.specialOffers[3].transform.Find("offerPanel").transform.Find("checkMark").gameObject.SetActive(true);
			if (PlayerPrefs.GetInt("BoughtOnce") == 1)
			{
				AddChipx50();
			}
			PlayerPrefs.SetInt("BoughtOnce", 1);
		}
		else if (String.Equals(args.purchasedProduct.definition.id, Product_PremiumDelivery, StringComparison.Ordinal))
		{
			// Same scheme as the daily delivery: 6 future days, 300 paid now, and today stamped.
			GameHandler.instance.SetDaysLeftPremiumDelivery(6);
			GameHandler.instance.SetTimeStampPremiumDelivery(DateTime.Now);
			GameHandler.instance.AddPremiumDeliveryCash(300);
			GameUI.instance.turnOffline[8].GetComponent<Button>().interactable = false;
			GameUI.instance.cashHolderPremium.SetActive(true);
			GameUI.instance.cashTxtPremium.text = "300";
			GameUI.instance.specialOffers[2].transform.Find("offerPanel").transform.Find("Buy").gameObject.SetActive(false);
			GameUI.instance.specialOffers[2].transform.Find("offerPanel").transform.Find("checkMark").gameObject.SetActive(true);
			if (PlayerPrefs.GetInt("BoughtOnce") == 1)
			{
				AddChipx50();
			}
			PlayerPrefs.SetInt("BoughtOnce", 1);
		}
		else
		{
			// An unrecognized product is still saved and returned as Complete below.
			Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
		}
		PersistData.instance.Save();


		// Return a flag indicating that this product has completely been received.
		return PurchaseProcessingResult.Complete;
	}

	/// <summary>
	/// Only logs the store-specific id and reason; no game state or UI changes.
	/// </summary>
	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		// A product purchase attempt did not succeed. Check failureReason for more detail.
		Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
			product.definition.storeSpecificId, failureReason));
	}

	/// <summary>
	/// Same behavior as AddChip(50, 300): it adds one to every stored chip with time 300 and
	/// multiplier 50, and appends a new chip with amount 1 when none matches.
	/// </summary>
	private void AddChipx50()
	{
		bool doesExist = false;

		if (GameHandler.instance.GameDataInHandler.Chips != null)
			foreach (ChipsModel x in GameHandler.instance.GameDataInHandler.Chips)
			{
				// Every match is incremented, so duplicate entries in the list each gain one.
				if (x.time == 300 && x.xWhat == 50)
				{
					x.amount++;
					doesExist = true;
				}
			}
		if (!doesExist)
		{
			var self1 = new ChipsModel() { xWhat = 50, time = 300, amount = 1 };
			GameHandler.instance.AddChipsToList(self1);
		}
	}
	/// <summary>
	/// Adds one to each existing chip whose time and multiplier equal the arguments, or appends a
	/// new chip with amount 1. The time is a float compared exactly, so 3600 matches only a stored
	/// 3600.
	/// </summary>
	private void AddChip(int xWhat, float chTime)
	{
		bool doesExist = false;

		if (GameHandler.instance.GameDataInHandler.Chips != null)
			foreach (ChipsModel x in GameHandler.instance.GameDataInHandler.Chips)
			{
				if (x.time == chTime && x.xWhat == xWhat)
				{
					x.amount++;
					doesExist = true;
				}
			}
		if (!doesExist)
		{
			var self1 = new ChipsModel() { xWhat = xWhat, time = chTime, amount = 1 };
			GameHandler.instance.AddChipsToList(self1);
		}
	}

    #endregion
}
