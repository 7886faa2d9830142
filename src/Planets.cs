/*
 * Runs the mining-planet scene. It listens for bot dig events and planet-switch events, prices and
 * applies bot upgrades, turns each dig into gold taken from the planet's remaining minerals, and
 * swaps the planet, background, cloud, mineral and glow art for each area. Most state lives in
 * GameHandler.instance.GameDataInHandler. This class holds the upgrade preview values that
 * UpdateBotsUpgradeUI computes and BuyBotsUpgrade applies, plus planetNext, the index into the
 * current area's sprite array. When the minerals run out, WaitForEveryone waits until the cargo
 * leaves base and then shows the empty-planet screen. GoToNewPlanet then advances the planet
 * number, refills the minerals, resets the manager and starts the area transition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using DG.Tweening;

public class Planets : MonoBehaviour
{
	/// <summary>
	/// After each dig payout this text gets "+gold" and its Animator receives the "showGold"
	/// trigger.
	/// </summary>
	public Text playGoldAnimTxt;
	/// <summary>
	/// WaitForEveryone polls this object's cargoIsNearBase each frame, and GoToNewPlanet calls its
	/// BotsAmountChanged after the planet changes.
	/// </summary>
	public Cargo cargoObj;
	/// <summary>
	/// Bot animators: their speed follows BotsAnimationSpeedMultiplier, the "Dig" bool drives
	/// continuous digging and the "DigOnce" trigger drives a single manual dig.
	/// </summary>
	public Animator[] bots;

	/// <summary>
	/// Keeps the empty-planet wait from starting more than once per planet. DelayedSwitch and
	/// MineralsTransfered set it, and GoToNewPlanet clears it.
	/// </summary>
	public bool happenedOnce = false;

	/// <summary>
	/// Numerator of the animation speed multiplier, animTime / BotsMiningTime. Example: a mining
	/// time of 3.7 gives 7.4 / 3.7 = 2, so the bots animate twice as fast.
	/// </summary>
	float animTime = 7.4f;
	/// <summary>
	/// Holds the new absolute mining time from the last preview, not a difference. BuyBotsUpgrade
	/// passes it to SetBotsDiggingSpeed.
	/// </summary>
	float addBotsMiningTime;
	float addBotsMoveSpeed;
	/// <summary>
	/// Shown in the upgrade panel only; no purchase applies it.
	/// </summary>
	double addDiggingSpeedDisplay;
	float addBotsLoadCapacity;

	public Animator planetAnim;

	/// <summary>
	/// One sprite array per area, picked by DetermineArea and indexed by planetNext.
	/// </summary>
	public Sprite[] planetSprites;
	public Sprite[] planetSprites_1;
	public Sprite[] planetSprites_2;
	public Sprite[] planetSprites_3;
	public Sprite[] planetSprites_4;
	/// <summary>
	/// Index 0 shows the sprite at planetNext and index 1 shows the one after it, wrapping to 0 at
	/// the end of the array.
	/// </summary>
	public Image[] planetsImages;

	/// <summary>
	/// Index into the active area's sprite array. DelayedSwitch restores it from
	/// CurrentPlanetPictureId, and SwitchPics saves it back before advancing it.
	/// </summary>
	int planetNext = 1;

	public GameObject planet1;

	public Sprite defaultScv;
	public Sprite area_0_Scv;
	public Sprite area_1_Scv;
	public Sprite area_2_Scv;
	public Sprite area_3_Scv;
	public Sprite area_4_Scv;
	/// <summary>
	/// SwitchPics sets this to the sprite of the current area.
	/// </summary>
	public Sprite current_Scv;

	public Image[] minerals;
	public Sprite mineralsArea0;
	public Sprite mineralsArea1;
	public Sprite mineralsArea2;
	public Sprite mineralsArea3;
	public Sprite mineralsArea4;

	public Image background;
	public Sprite bgArea0;
	public Sprite bgArea1;
	public Sprite bgArea2;
	public Sprite bgArea3;
	public Sprite bgArea4;

	public Image[] clouds;
	public Sprite cloudsArea0;
	public Sprite cloudsArea1;
	public Sprite cloudsArea2;
	public Sprite cloudsArea3;
	public Sprite cloudsArea4;

	public Image[] planetGlow;
	public Sprite glowArea0;
	public Sprite glowArea1;
	public Sprite glowArea2;
	public Sprite glowArea3;
	public Sprite glowArea4;

	public Image emptyPlanet;
	public Sprite emptyArea0;
	public Sprite emptyArea1;
	public Sprite emptyArea2;
	public Sprite emptyArea3;
	public Sprite emptyArea4;

	public Image newAreaBg;

	public GameObject[] cloudsShadow;

	public Animator[] planetCloudsAnim;

	/// <summary>
	/// Awake assigns it, so any later Planets that wakes replaces it.
	/// </summary>
	public static Planets instance;

	void Awake()
	{
		instance = this;
	}
	
	/// <summary>
	/// On regaining focus, DelayedSwitch runs again and re-syncs animation speed, manager state and
	/// planet art with the saved game data.
	/// </summary>
	void OnApplicationFocus(bool focus) 
	{
		if(focus)
		{
			StartCoroutine(DelayedSwitch());
		}
		else{}
	 }
	 void OnApplicationPause(bool pause)
	 {
		 if(pause)
		 {
		 }
		 else{}
     }

	/// <summary>
	/// These subscriptions must stay paired with the unsubscriptions in OnDisable. Otherwise the
	/// static events keep calling a disabled object.
	/// </summary>
	void OnEnable()
	{
		BotBehaviour.OnBotsDig += MineralsTransfered;
		PlanetSwitcher.OnPlanetSwitch += SwitchPics;
		StartCoroutine(DelayedSwitch());
	}

	void OnDisable()
	{
		BotBehaviour.OnBotsDig -= MineralsTransfered;
		PlanetSwitcher.OnPlanetSwitch -= SwitchPics;
	}

	/// <summary>
	/// Waits 0.1 s, then rebuilds the visible state from saved data: animation speed, manager UI
	/// and digging, the empty-planet wait, and the planet art.
	/// </summary>
	IEnumerator DelayedSwitch()
	{
		yield return new WaitForSeconds(0.1f);

		// Stored in the game data as well as applied, so other readers of
		// BotsAnimationSpeedMultiplier see the same value.
		GameHandler.instance.SetBotsAnimationSpeedMultiplier(animTime / GameHandler.instance.GameDataInHandler.BotsMiningTime);

		foreach(Animator anim in bots)
		{
			anim.speed = GameHandler.instance.GameDataInHandler.BotsAnimationSpeedMultiplier;
		}

		// With a manager owned, the manual collect and buy-manager buttons are hidden. Bots dig
		// continuously only while minerals remain.
		if(GameHandler.instance.GameDataInHandler.PlanetManager)
		{
			GameUI.instance.collectMineralsBtn.gameObject.SetActive(false);
			GameUI.instance.planetManagerBtn.gameObject.SetActive(false);
			GameUI.instance.planetManagerImage.gameObject.SetActive(true);

			if(GameHandler.instance.GameDataInHandler.MineralsLeftInPlanet > 0)
			{
				foreach(Animator anim in bots)
				{
					if(anim.gameObject.activeInHierarchy)
					{
						anim.SetBool("Dig", true);
					}
				}
			}
		}

		// SwitchPics below hides the empty-planet screen, so on an empty planet WaitForEveryone
		// is started again to show it. GoToNewPlanet clears happenedOnce.
		if(GameHandler.instance.GameDataInHandler.MineralsLeftInPlanet <= 0)
		{
			happenedOnce = true;
			StartCoroutine(WaitForEveryone());
		}

		// SwitchPics first saves this value as the current picture id and then moves planetNext
		// one step forward for the next switch.
		planetNext = GameHandler.instance.GameDataInHandler.CurrentPlanetPictureId;
		SwitchPics();
	}

	/// <summary>
	/// Refuses a purchase that would take the level past the last threshold. On a purchase it adds
	/// the levels, applies the previewed load-cap bonus for the thresholds crossed, sets the
	/// previewed mining time and move speed, charges the cost and rescales the bot animations. The
	/// panel is refreshed in every case.
	/// </summary>
	public void BuyBotsUpgrade()
	{
		AudioHandler.instance.PlayOtherClickSfx();
		double cost = GameHandler.instance.NextBotUpgradeCost;

		// Example: last threshold 100, level 95, increment 10 gives 105 > 100, so the purchase is
		// refused and only the UI is refreshed.
		if(GameHandler.instance.GameDataInHandler.BotsLevel + GameHandler.instance.botslevelIncrement > GameHandler.instance.GameDataInHandler.BonusGiverPlanet[GameHandler.instance.GameDataInHandler.BonusGiverPlanet.Length - 1])
		{
			Debug.Log("Max LEVEL");
			UpdateBotsUpgradeUI();
			return;
		}

		if(GameHandler.instance.CanBuy(cost))
		{
			GameHandler.instance.AddBotsLevel(GameHandler.instance.botslevelIncrement);

			// Thresholds are counted on the level after the increment is added. Example:
			// thresholds [10, 25, 50], bonus index 0, new level 30 gives thresholdsReached 2.
			if(GameHandler.instance.GameDataInHandler.BotsLevel >= GameHandler.instance.GameDataInHandler.BonusGiverPlanet[GameHandler.instance.GameDataInHandler.BotsBonusLevel])
			{
				int thresholdsReached = 0;

				for(int i = GameHandler.instance.GameDataInHandler.BotsBonusLevel; i < GameHandler.instance.GameDataInHandler.BonusGiverPlanet.Length; i++)
				{
					if(GameHandler.instance.GameDataInHandler.BotsLevel >= GameHandler.instance.GameDataInHandler.BonusGiverPlanet[i])
					{
						thresholdsReached++;
					}
				}

				if(thresholdsReached == 0)
				{
					thresholdsReached = 1;
				}

				// addBotsLoadCapacity, addBotsMiningTime and addBotsMoveSpeed are filled in by
				// UpdateBotsUpgradeUI, so a purchase applies the values of the last preview.
				// UpdateBotsUpgradeUI must run after any change to level, increment or stats and
				// before the next buy.
				GameHandler.instance.AddBotsLoadCap(addBotsLoadCapacity);
				
				// The bonus index is only advanced while it stays inside BonusGiverPlanet. The UI
				// reads BonusGiverPlanet[BotsBonusLevel] unchecked in UpdateBotsUpgradeUI.
				if(GameHandler.instance.GameDataInHandler.BonusGiverPlanet.Length > GameHandler.instance.GameDataInHandler.BotsBonusLevel + thresholdsReached)
				{
					// Example: with 3 thresholds, index 0 and 2 reached, 3 > 2 holds and the index
					// moves to 2. With 3 reached, 3 > 3 fails and the index stays where it was.
					GameHandler.instance.AddBotsBonusLevelIndex(thresholdsReached);
				}
			}

			// Passes the absolute mining time from the preview; the current time is not added to
			// it.
			GameHandler.instance.SetBotsDiggingSpeed(addBotsMiningTime);

			GameHandler.instance.AddBotsMoveSpeed(addBotsMoveSpeed);

			// The cost was read before the level changed, so the price charged is the one the
			// panel showed.
			GameHandler.instance.AddToMoneyBalance(-cost);

			// Recomputed after the mining time changes so the bot animation keeps pace with the
			// new digging speed.
			GameHandler.instance.SetBotsAnimationSpeedMultiplier(animTime / GameHandler.instance.GameDataInHandler.BotsMiningTime);

			foreach(Animator anim in bots)
			{
				anim.speed = GameHandler.instance.GameDataInHandler.BotsAnimationSpeedMultiplier;
			}
		}
		else
		{
			GameUI.instance.ShowNotEnoughGold();
		}
		
		UpdateBotsUpgradeUI();
	}

	/// <summary>
	/// Maps button index 1, 2, 3 and 4 to multipliers 1, 10, 50 and 999 and shows only that button.
	/// Any other index leaves xWhatBots unchanged but still refreshes the panel.
	/// </summary>
	public void BotsXWhat(int i)
	{
		AudioHandler.instance.PlayxChangeSfx();

		if(i == 1)
		{
			GameHandler.instance.xWhatBots = 1;
			GameUI.instance.x10Btn.SetActive(false);
			GameUI.instance.x50Btn.SetActive(false);
			GameUI.instance.xMaxBtn.SetActive(false);
			GameUI.instance.x1Btn.SetActive(true);
		}
		else if(i == 2)
		{
			GameHandler.instance.xWhatBots = 10;
			GameUI.instance.x10Btn.SetActive(true);
			GameUI.instance.x50Btn.SetActive(false);
			GameUI.instance.xMaxBtn.SetActive(false);
			GameUI.instance.x1Btn.SetActive(false);
		}
		else if(i == 3)
		{
			GameHandler.instance.xWhatBots = 50;
			GameUI.instance.x10Btn.SetActive(false);
			GameUI.instance.x50Btn.SetActive(true);
			GameUI.instance.xMaxBtn.SetActive(false);
			GameUI.instance.x1Btn.SetActive(false);
		}
		else if(i == 4)
		{
			GameHandler.instance.xWhatBots = 999;
			GameUI.instance.x10Btn.SetActive(false);
			GameUI.instance.x50Btn.SetActive(false);
			GameUI.instance.xMaxBtn.SetActive(true);
			GameUI.instance.x1Btn.SetActive(false);
		}

		UpdateBotsUpgradeUI();
	}

	/// <summary>
	/// Shows current stats, cost, level and progress toward the next bonus threshold. It also
	/// computes the preview values that BuyBotsUpgrade later applies, so it must run before each
	/// purchase.
	/// </summary>
	public void UpdateBotsUpgradeUI()
	{
		double cost = GameHandler.instance.NextBotUpgradeCost;

		int LevelIncrement = GameHandler.instance.botslevelIncrement;
		// The floor of 1 is used only in the "next level exceeds the cap" check further down.
		// Other checks read botslevelIncrement directly.
		if(LevelIncrement == 0)
		{
			LevelIncrement = 1;
		}

		float botsloadcap = GameHandler.instance.GameDataInHandler.BotsLoadCap;
		// Minerals per mining cycle. Example: cap 10 and time 2 give 5, displayed as 5 / 0.4 =
		// 12.5/s and a speed of 12.5 * 8 = 100.
		float diggingspeed = GameHandler.instance.GameDataInHandler.BotsLoadCap / GameHandler.instance.GameDataInHandler.BotsMiningTime;

		GameUI.instance.botsloadCapTxt.text = MoneyFormat.Default(botsloadcap);
		GameUI.instance.botsDiggingSpeedTxt.text = MoneyFormat.Default(diggingspeed / 0.4f) + "/s";
		GameUI.instance.botsSpeedTxt.text = MoneyFormat.Default(diggingspeed / 0.4f * 8f);
		GameUI.instance.botsTotalMiningTxt.text = MoneyFormat.Default(diggingspeed) + "/s";
		GameUI.instance.botsUpgradeBtnTxt.text = MoneyFormat.Default(Math.Round(cost));
		GameUI.instance.botsBuyxWhatTxt.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.LevelUp") + " x" + GameHandler.instance.botslevelIncrement;

		// The tint changes only while the button is visible, so a hidden max-level button stays as
		// it is.
		if(GameHandler.instance.CanBuy(cost))
		{
			if(GameUI.instance.botsUpgradeBtn.gameObject.activeSelf)
			{
				GameUI.instance.botsUpgradeBtn.GetComponent<Image>().color = Color.white;
			}
		}
		else
		{
			if(GameUI.instance.botsUpgradeBtn.gameObject.activeSelf)
			{
				GameUI.instance.botsUpgradeBtn.GetComponent<Image>().color = Color.gray;
			}
		}

		GameUI.instance.botsCurrentLevel.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.Level", ": " + GameHandler.instance.GameDataInHandler.BotsLevel);
		GameUI.instance.botsUpgradePanelProgressTxt.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.NextBoost", " " + GameHandler.instance.GameDataInHandler.BonusGiverPlanet[GameHandler.instance.GameDataInHandler.BotsBonusLevel].ToString());
		
		// The bar fills between the previous and the next threshold. Example: thresholds [10, 25],
		// index 1, level 16 gives (16 - 10) / (25 - 10) = 0.4. At index 0 it is level / first
		// threshold, so 5 / 10 = 0.5.
		if(GameHandler.instance.GameDataInHandler.BotsBonusLevel > 0)
		{
			GameUI.instance.botsUpgradePanelProgressBar.fillAmount = (float)(GameHandler.instance.GameDataInHandler.BotsLevel - GameHandler.instance.GameDataInHandler.BonusGiverPlanet[GameHandler.instance.GameDataInHandler.BotsBonusLevel - 1]) / (GameHandler.instance.GameDataInHandler.BonusGiverPlanet[GameHandler.instance.GameDataInHandler.BotsBonusLevel] - GameHandler.instance.GameDataInHandler.BonusGiverPlanet[GameHandler.instance.GameDataInHandler.BotsBonusLevel - 1]);
		}
		else
		{
			GameUI.instance.botsUpgradePanelProgressBar.fillAmount = (float)GameHandler.instance.GameDataInHandler.BotsLevel / GameHandler.instance.GameDataInHandler.BonusGiverPlanet[GameHandler.instance.GameDataInHandler.BotsBonusLevel];
		}

		// At or past the last threshold the buy button and its price are hidden, and every
		// next-value text reads Max.
		if(GameHandler.instance.GameDataInHandler.BotsLevel >= GameHandler.instance.GameDataInHandler.BonusGiverPlanet[GameHandler.instance.GameDataInHandler.BonusGiverPlanet.Length - 1])
		{
			GameUI.instance.botsUpgradeBtn.gameObject.SetActive(false);
			GameUI.instance.botsUpgradeBtnTxt.gameObject.SetActive(false);
			GameUI.instance.nextbotsloadCapTxt.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.Max");
			GameUI.instance.nextbotsDiggingSpeedTxt.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.Max");
			GameUI.instance.nextbotsSpeedTxt.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.Max");
			GameUI.instance.nextbotsTotalMiningTxt.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.Max");

			GameUI.instance.botsUpgradePanelProgressTxt.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.Max");
		}
		else if(GameHandler.instance.GameDataInHandler.BotsLevel + LevelIncrement > GameHandler.instance.GameDataInHandler.BonusGiverPlanet[GameHandler.instance.GameDataInHandler.BonusGiverPlanet.Length - 1])
		{
			GameUI.instance.nextbotsloadCapTxt.text = "HIGHER THEN 100";
			GameUI.instance.nextbotsDiggingSpeedTxt.text = "HIGHER THEN 100";
			GameUI.instance.nextbotsSpeedTxt.text = "HIGHER THEN 100";
			GameUI.instance.nextbotsTotalMiningTxt.text = "HIGHER THEN 100";
		}
		else
		{	
			// The mining time is multiplied by BotsDiggingSpeedMultiplier once per level; x1
			// multiplies exactly once. Example: time 2, multiplier 0.9 and increment 10 give 2 *
			// 0.9^10 ≈ 0.697.
			float newMiningTime = GameHandler.instance.GameDataInHandler.BotsMiningTime;

			if(GameHandler.instance.xWhatBots == 1)
			{
				newMiningTime *= GameHandler.instance.GameDataInHandler.BotsDiggingSpeedMultiplier;
			}
			else if(GameHandler.instance.xWhatBots == 10)
			{
				for(int i = 0; i < GameHandler.instance.botslevelIncrement; i++)
				{
					newMiningTime *= GameHandler.instance.GameDataInHandler.BotsDiggingSpeedMultiplier;
				}
			}
			else if(GameHandler.instance.xWhatBots == 50)
			{
				for(int i = 0; i < GameHandler.instance.botslevelIncrement; i++)
				{
					newMiningTime *= GameHandler.instance.GameDataInHandler.BotsDiggingSpeedMultiplier;
				}
			}
			else
			{
				for(int i = 0; i < GameHandler.instance.botslevelIncrement; i++)
				{
					newMiningTime *= GameHandler.instance.GameDataInHandler.BotsDiggingSpeedMultiplier;
				}
			}

			// Uses the projected level, current level plus increment, so the preview includes the
			// load-cap bonus this purchase would unlock.
			if(GameHandler.instance.GameDataInHandler.BotsLevel + GameHandler.instance.botslevelIncrement >= GameHandler.instance.GameDataInHandler.BonusGiverPlanet[GameHandler.instance.GameDataInHandler.BotsBonusLevel])
			{
				int thresholdsReached = 0;

				for(int i = GameHandler.instance.GameDataInHandler.BotsBonusLevel; i < GameHandler.instance.GameDataInHandler.BonusGiverPlanet.Length; i++)
				{
					if(GameHandler.instance.GameDataInHandler.BotsLevel + GameHandler.instance.botslevelIncrement >= GameHandler.instance.GameDataInHandler.BonusGiverPlanet[i])
					{
						thresholdsReached++;
					}
				}

				if(thresholdsReached == 0)
				{
					thresholdsReached = 1;
				}

				addBotsMiningTime = newMiningTime;
				// Projected rate minus current rate. Example: cap 10, time 2 (rate 5), multiplier
				// 2, one threshold and new time 1.8 give 20 / 1.8 - 5 ≈ 6.11, a display of
				// +15.28/s and a move speed of +122.2.
				float newLoadCapPlus = GameHandler.instance.GameDataInHandler.BotsLoadCap * Mathf.Pow(GameHandler.instance.GameDataInHandler.BotsLoadCapMultiplier, thresholdsReached);
				newLoadCapPlus = (newLoadCapPlus / newMiningTime) - diggingspeed;
				addBotsMoveSpeed = (newLoadCapPlus / 0.4f * 8f);
				addDiggingSpeedDisplay = (newLoadCapPlus / 0.4f);
				// The load cap applied on purchase is multiplied by BotsLoadCapMultiplier once per
				// threshold. Example: cap 10, multiplier 2 and n = 2 give 10 * 4 - 10 = +30.
				addBotsLoadCapacity = (GameHandler.instance.GameDataInHandler.BotsLoadCap * Mathf.Pow(GameHandler.instance.GameDataInHandler.BotsLoadCapMultiplier, thresholdsReached)) - GameHandler.instance.GameDataInHandler.BotsLoadCap;
				GameUI.instance.nextbotsloadCapTxt.text = "+" + MoneyFormat.Default(addBotsLoadCapacity);
				GameUI.instance.nextbotsDiggingSpeedTxt.text = "+" + MoneyFormat.Default(addDiggingSpeedDisplay) + "/s";
				GameUI.instance.nextbotsTotalMiningTxt.text = "+ " + string.Format("{0:0.####}", newLoadCapPlus);
			}
			else
			{
				// No threshold is crossed, so the load cap is unchanged and only the shorter
				// mining time raises the rate. Example: cap 10, time 2 → 1.8 gives 5.56 - 5 ≈
				// +0.56/s.
				addBotsMiningTime = newMiningTime;

				float newLoadCapPlus = GameHandler.instance.GameDataInHandler.BotsLoadCap / newMiningTime;
				newLoadCapPlus = newLoadCapPlus - diggingspeed;
				addBotsMoveSpeed = newLoadCapPlus / 0.4f * 8f;
				addDiggingSpeedDisplay = newLoadCapPlus / 0.4f;
				GameUI.instance.nextbotsloadCapTxt.text = "+" + MoneyFormat.Default(0d);
				GameUI.instance.nextbotsDiggingSpeedTxt.text = "+" + MoneyFormat.Default(addDiggingSpeedDisplay) + "/s";
				GameUI.instance.nextbotsTotalMiningTxt.text = "+ " + string.Format("{0:0.####}", newLoadCapPlus) + "/s";
			}
			GameUI.instance.nextbotsSpeedTxt.text = "+" + MoneyFormat.Default(addBotsMoveSpeed);
		}
	}
	
	/// <summary>
	/// Needs enough money and no manager yet. Buying one charges PlanetManagerCost, hides the
	/// manual collect and buy buttons and starts continuous digging on the active bots.
	/// </summary>
	public void UnlockManager()
	{
		if(GameHandler.instance.CanBuy(GameHandler.instance.GameDataInHandler.PlanetManagerCost) && GameHandler.instance.GameDataInHandler.PlanetManager == false)
		{
			GameHandler.instance.AddToMoneyBalance(-GameHandler.instance.GameDataInHandler.PlanetManagerCost);
			GameHandler.instance.PlanetManagerChange(true);
			GameUI.instance.collectMineralsBtn.gameObject.SetActive(false);
			GameUI.instance.planetManagerBtn.gameObject.SetActive(false);
			GameUI.instance.planetManagerImage.gameObject.SetActive(true);
			GameUI.instance.UpdatePlanetUI();
			AudioHandler.instance.PlayOtherClickSfx();
		
			foreach(Animator anim in bots)
			{
				if(anim.gameObject.activeInHierarchy)
				{
					anim.SetBool("Dig", true);
				}
			}
		}
		else
		{
			GameUI.instance.ShowNotEnoughGold();
		}
	}

	/// <summary>
	/// A manual single dig. The button is hidden here and shown again by MineralsTransfered once
	/// the dig pays out. While the tutorial is unwatched and the balance is under 20, the click
	/// also marks the tutorial step as done and hides the first tutorial hand.
	/// </summary>
	public void CollectMinerals()
	{
		if(GameHandler.instance.GameDataInHandler.BotsInPlanet > 0)
		{
			GameUI.instance.collectMineralsBtn.gameObject.SetActive(false);
			if(GameHandler.instance.GameDataInHandler.TutorialWatched == false)
			{
				Tutorial tuto = GameObject.FindGameObjectWithTag("tutorial").GetComponent<Tutorial>();
				if(GameHandler.instance.GameDataInHandler.CurrentBalanceOfMoney < 20)
				{
					tuto.clicked = true;
					GameUI.instance.tutorialHand[0].SetActive(false);
				}
			}
			foreach(Animator anim in bots)
			{
				if(anim.gameObject.activeInHierarchy)
				{
					anim.SetTrigger("DigOnce");
				}
			}
		}
	}

	/// <summary>
	/// Runs on each bot dig event. One haul is BotsInPlanet * BotsLoadCap * PrestigePoints /
	/// ActiveBots minerals. If more than one haul remains, it pays that haul as rounded gold.
	/// Otherwise it pays the whole remainder, empties the planet and stops the bots. Example: 4
	/// bots, cap 10, prestige 1, 4 active bots give 10 minerals; at price 2 with boosters at 1 that
	/// is 20 gold.
	/// </summary>
	void MineralsTransfered()
	{
		if(GameHandler.instance.GameDataInHandler.MineralsLeftInPlanet > GameHandler.instance.GameDataInHandler.BotsInPlanet * (GameHandler.instance.GameDataInHandler.BotsLoadCap * GameHandler.instance.GameDataInHandler.PrestigePoints) / GameHandler.instance.GameDataInHandler.ActiveBots)
		{
			double gold = 0;
			// TotalBoost is a factor only when positive. A zero boost would otherwise make every
			// payout 0.
			if(GameHandler.instance.GameDataInHandler.TotalBoost > 0)
			{
				gold = Math.Round(GameHandler.instance.GameDataInHandler.BotsInPlanet * (GameHandler.instance.GameDataInHandler.PlanetMineralsPrice * GameHandler.instance.GameDataInHandler.TotalBoost * GameHandler.instance.GameDataInHandler.IncomeX2Booster * GameHandler.instance.GameDataInHandler.DoubleMineralsPrice) * (GameHandler.instance.GameDataInHandler.BotsLoadCap * GameHandler.instance.GameDataInHandler.PrestigePoints) / GameHandler.instance.GameDataInHandler.ActiveBots);
				// Dividing the rounded gold by the same price factors means the minerals removed
				// match the gold actually paid. Example: 20 gold at price 2 removes 10.
				GameHandler.instance.RemoveMineralsFromPlanet(gold / (GameHandler.instance.GameDataInHandler.PlanetMineralsPrice * GameHandler.instance.GameDataInHandler.TotalBoost * GameHandler.instance.GameDataInHandler.IncomeX2Booster * GameHandler.instance.GameDataInHandler.DoubleMineralsPrice));
				GameHandler.instance.AddToMoneyBalance(gold);
			}
			else
			{
				gold = Math.Round(GameHandler.instance.GameDataInHandler.BotsInPlanet * GameHandler.instance.GameDataInHandler.PlanetMineralsPrice * GameHandler.instance.GameDataInHandler.IncomeX2Booster * GameHandler.instance.GameDataInHandler.DoubleMineralsPrice * (GameHandler.instance.GameDataInHandler.BotsLoadCap * GameHandler.instance.GameDataInHandler.PrestigePoints) / GameHandler.instance.GameDataInHandler.ActiveBots);
				GameHandler.instance.RemoveMineralsFromPlanet(gold / (GameHandler.instance.GameDataInHandler.PlanetMineralsPrice * GameHandler.instance.GameDataInHandler.IncomeX2Booster * GameHandler.instance.GameDataInHandler.DoubleMineralsPrice));
				GameHandler.instance.AddToMoneyBalance(gold);
			}
			playGoldAnimTxt.text = "+" + MoneyFormat.Default(gold);
			playGoldAnimTxt.GetComponent<Animator>().SetTrigger("showGold");

			// The collect button comes back only without a manager, ready for the next manual dig.
			if(!GameHandler.instance.GameDataInHandler.PlanetManager)
			{
				GameUI.instance.collectMineralsBtn.gameObject.SetActive(true);
			}
		}
		else
		{
			Debug.Log("PLANET IS EMPTY");
			if(GameHandler.instance.GameDataInHandler.MineralsLeftInPlanet > 0)
			{
				double goldLeft;
				if(GameHandler.instance.GameDataInHandler.TotalBoost > 0)
				{
					// The remainder is valued without rounding and paid in full before the
					// minerals are set to 0.
					goldLeft = GameHandler.instance.GameDataInHandler.MineralsLeftInPlanet * ((GameHandler.instance.GameDataInHandler.PlanetMineralsPrice * GameHandler.instance.GameDataInHandler.TotalBoost) * GameHandler.instance.GameDataInHandler.DoubleMineralsPrice * GameHandler.instance.GameDataInHandler.IncomeX2Booster);
				}
				else
				{
					goldLeft = GameHandler.instance.GameDataInHandler.MineralsLeftInPlanet * (GameHandler.instance.GameDataInHandler.PlanetMineralsPrice) * GameHandler.instance.GameDataInHandler.DoubleMineralsPrice * GameHandler.instance.GameDataInHandler.IncomeX2Booster;
				}
				GameHandler.instance.SetCurrentPlanetMinerals(0);
				GameHandler.instance.AddToMoneyBalance(goldLeft);
				playGoldAnimTxt.text = "+" + MoneyFormat.Default(goldLeft);
				playGoldAnimTxt.GetComponent<Animator>().SetTrigger("showGold");
			
				GameUI.instance.mineralsLeftInPlanet.color = Color.red;

				// Later dig events on the same empty planet reach this branch again. The flag
				// stops a second wait coroutine from starting.
				if(happenedOnce == false)
				{
					happenedOnce = true;
					StartCoroutine(WaitForEveryone());
				}
			}
			else
			{
			}

			if(!GameHandler.instance.GameDataInHandler.PlanetManager)
			{
				GameUI.instance.collectMineralsBtn.gameObject.SetActive(false);
			}

			foreach(Animator anim in bots)
			{
				if(anim.gameObject.activeSelf)
				{
					anim.SetBool("Dig", false);
				}
			}
		}
	}

	/// <summary>
	/// Checks each frame until the cargo is away from base, then starts ShowEmptyPlanet once and
	/// ends. It keeps polling for as long as the cargo stays near base.
	/// </summary>
	IEnumerator WaitForEveryone()
	{
		while(true)
		{
            yield return null;

			if(!cargoObj.cargoIsNearBase)
			{
				Debug.Log("SHOULD HAPPEN ONCE!");
				StartCoroutine(GameUI.instance.ShowEmptyPlanet());
				break;
			}
		}
	}

	/// <summary>
	/// Only starts the planet animation; the art is swapped by SwitchPics, which is subscribed to
	/// PlanetSwitcher.OnPlanetSwitch.
	/// </summary>
	void SwitchPlanet()
	{
		planetAnim.SetTrigger("nextPlanet");
	}

	/// <summary>
	/// Saves planetNext as the current picture id, hides the empty-planet view and applies the art
	/// of the area DetermineArea returns. planetNext must be a valid index into that area's sprite
	/// array.
	/// </summary>
	public void SwitchPics()
	{
		GameHandler.instance.SetCurrentPlanetPictureId(planetNext);
		GameUI.instance.planetEmpty.SetActive(false);
		int planetArea = DetermineArea();

		//SwitchPICS
		if(planetArea == 0)
		{
			// Example: array length 5, planetNext 4 gives 4 + 1 < 5 false, so image 0 shows sprite
			// 4, image 1 shows sprite 0 and planetNext wraps to 0.
			if(planetNext + 1 < planetSprites.Length)
			 {
				 planetsImages[0].sprite = planetSprites[planetNext];
				 planetsImages[1].sprite = planetSprites[planetNext + 1];
				 planetNext++;
			 }
			 else
			 {
				 planetsImages[0].sprite = planetSprites[planetNext];
				 planetNext = 0;
				 planetsImages[1].sprite = planetSprites[planetNext];
			 }
			 current_Scv = area_0_Scv;

			background.sprite = bgArea0;

			foreach(Image mineral in minerals)
			{
				mineral.sprite = mineralsArea0;
			}

			foreach(Image cloud in clouds)
			{
				cloud.sprite = cloudsArea0;
			}

			// Area 0 is the only area that turns the cloud shadows on, and it leaves the cloud
			// scale as it is.
			foreach(GameObject shadow in cloudsShadow)
			{
				shadow.SetActive(true);
			}

			foreach(Image planetg in planetGlow)
			{
				planetg.sprite = glowArea0;
			}

			emptyPlanet.sprite = emptyArea0;
		}
		else if(planetArea == 1)
		{
			// Areas 1 to 4 trigger "idle" on the cloud animators, hide the shadows and scale the
			// clouds, to 1.2 for areas 1 to 3 and 1.35 for area 4.
			foreach(Animator anim in planetCloudsAnim)
			{
				anim.SetTrigger("idle");
			}
			if(planetNext + 1 < planetSprites_1.Length)
			 {
				 planetsImages[0].sprite = planetSprites_1[planetNext];
				 planetsImages[1].sprite = planetSprites_1[planetNext + 1];
				 planetNext++;
			 }
			 else
			 {
				 planetsImages[0].sprite = planetSprites_1[planetNext];
				 planetNext = 0;
				 planetsImages[1].sprite = planetSprites_1[planetNext];
			 }
			current_Scv = area_1_Scv;

			background.sprite = bgArea1;

			foreach(Image mineral in minerals)
			{
				mineral.sprite = mineralsArea1;
			}

			foreach(Image cloud in clouds)
			{
				cloud.sprite = cloudsArea1;
				cloud.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
			}

			foreach(GameObject shadow in cloudsShadow)
			{
				shadow.SetActive(false);
			}

			foreach(Image planetg in planetGlow)
			{
				planetg.sprite = glowArea1;
			}

			emptyPlanet.sprite = emptyArea1;
		}
		else if(planetArea == 2)
		{
			if(planetNext + 1 < planetSprites_2.Length)
			 {
				 planetsImages[0].sprite = planetSprites_2[planetNext];
				 planetsImages[1].sprite = planetSprites_2[planetNext + 1];
				 planetNext++;
			 }
			 else
			 {
				 planetsImages[0].sprite = planetSprites_2[planetNext];
				 planetNext = 0;
				 planetsImages[1].sprite = planetSprites_2[planetNext];
			 }
			current_Scv = area_2_Scv;
			background.sprite = bgArea2;

			foreach(Image mineral in minerals)
			{
				mineral.sprite = mineralsArea2;
			}

			foreach(Image cloud in clouds)
			{
				cloud.sprite = cloudsArea2;
				cloud.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
			}

			foreach(GameObject shadow in cloudsShadow)
			{
				shadow.SetActive(false);
			}

			foreach(Animator anim in planetCloudsAnim)
			{
				anim.SetTrigger("idle");
			}

			foreach(Image planetg in planetGlow)
			{
				planetg.sprite = glowArea2;
			}

			emptyPlanet.sprite = emptyArea2;
		}
		else if(planetArea == 3)
		{
			if(planetNext + 1 < planetSprites_3.Length)
			 {
				 planetsImages[0].sprite = planetSprites_3[planetNext];
				 planetsImages[1].sprite = planetSprites_3[planetNext + 1];
				 planetNext++;
			 }
			 else
			 {
				 planetsImages[0].sprite = planetSprites_3[planetNext];
				 planetNext = 0;
				 planetsImages[1].sprite = planetSprites_3[planetNext];
			 }
			current_Scv = area_3_Scv;
			background.sprite = bgArea3;

			foreach(Image mineral in minerals)
			{
				mineral.sprite = mineralsArea3;
			}

			foreach(Image cloud in clouds)
			{
				cloud.sprite = cloudsArea3;
				cloud.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
			}

			foreach(GameObject shadow in cloudsShadow)
			{
				shadow.SetActive(false);
			}

			foreach(Animator anim in planetCloudsAnim)
			{
				anim.SetTrigger("idle");
			}

			foreach(Image planetg in planetGlow)
			{
				planetg.sprite = glowArea3;
			}

			emptyPlanet.sprite = emptyArea3;
		}
		else if(planetArea == 4)
		{
			if(planetNext + 1 < planetSprites_4.Length)
			 {
				 planetsImages[0].sprite = planetSprites_4[planetNext];
				 planetsImages[1].sprite = planetSprites_4[planetNext + 1];
				 planetNext++;
			 }
			 else
			 {
				 planetsImages[0].sprite = planetSprites_4[planetNext];
				 planetNext = 0;
				 planetsImages[1].sprite = planetSprites_4[planetNext];
			 }

			current_Scv = area_4_Scv;
			background.sprite = bgArea4;

			foreach(Image mineral in minerals)
			{
				mineral.sprite = mineralsArea4;
			}

			foreach(Image cloud in clouds)
			{
				cloud.sprite = cloudsArea4;
				cloud.transform.localScale = new Vector3(1.35f, 1.35f, 1.35f);
			}

			foreach(GameObject shadow in cloudsShadow)
			{
				shadow.SetActive(false);
			}

			foreach(Animator anim in planetCloudsAnim)
			{
				anim.SetTrigger("idle");
			}

			foreach(Image planetg in planetGlow)
			{
				planetg.sprite = glowArea4;
			}

			emptyPlanet.sprite = emptyArea4;
		}
	}

	/// <summary>
	/// On the first planet of a new area (11, 21, 31 or 41) it stages the change. It gives the
	/// incoming slot, index 1, the new area's art and swaps the second half of the minerals one
	/// frame at a time. It then fades newAreaBg from alpha 0 to 1 over 1.9 s and, about 2.05 s
	/// after the fade starts, sets the main background.
	/// </summary>
	IEnumerator AreaJustChanged()
	{
		// GoToNewPlanet starts this coroutine before AddPlanetNr. Waiting one frame lets the
		// PlanetNr checks below see the new number.
		yield return null;
		if(GameHandler.instance.GameDataInHandler.PlanetNr == 11)
		{
			planetsImages[1].sprite = planetSprites_1[planetNext];
			clouds[1].sprite = cloudsArea1;
			clouds[1].transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);

			// Only the second half is swapped. Example: 6 images update indices 3, 4 and 5, one
			// per frame.
			for(int i = minerals.Length/2; i < minerals.Length; i++)
			{
				yield return null;
				minerals[i].sprite = mineralsArea1;
			}

			planetGlow[1].sprite = glowArea1;

			newAreaBg.sprite = bgArea1;
			newAreaBg.color = new Color(newAreaBg.color.r, newAreaBg.color.g, newAreaBg.color.b, 0f);
			cloudsShadow[1].SetActive(false);
			planetCloudsAnim[1].SetTrigger("idle");
			// Interpolates the Color over 1.9 s with sine easing and calls MoveGuiElement on this
			// object with each intermediate value.
			iTween.ValueTo(newAreaBg.gameObject, iTween.Hash("from", newAreaBg.color, "to",
					new Color(newAreaBg.color.r, newAreaBg.color.g, newAreaBg.color.b, 1),
					"time", 1.9f, "easeType", "easeInSine", "onupdatetarget", this.gameObject , "onupdate", "MoveGuiElement"));
			
			// The two waits plus the 1.05 s below total 2.05 s, so the background swap lands after
			// the 1.9 s fade has finished.
			yield return new WaitForSeconds(.4f);
			yield return new WaitForSeconds(.6f);

			planetCloudsAnim[0].SetTrigger("idle");
			yield return new WaitForSeconds(1.05f);
			clouds[0].transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
			background.sprite = bgArea1;
		}
		if(GameHandler.instance.GameDataInHandler.PlanetNr == 21)
		{
			planetsImages[1].sprite = planetSprites_2[planetNext];
			clouds[1].sprite = cloudsArea2;
			clouds[1].transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);

			for(int i = minerals.Length/2; i < minerals.Length; i++)
			{
				yield return null;
				minerals[i].sprite = mineralsArea2;
			}

			planetGlow[1].sprite = glowArea2;

			newAreaBg.sprite = bgArea2;
			newAreaBg.color = new Color(newAreaBg.color.r, newAreaBg.color.g, newAreaBg.color.b, 0f);
			cloudsShadow[1].SetActive(false);
			planetCloudsAnim[1].SetTrigger("idle");
			iTween.ValueTo(newAreaBg.gameObject, iTween.Hash("from", newAreaBg.color, "to",
					new Color(newAreaBg.color.r, newAreaBg.color.g, newAreaBg.color.b, 1),
					"time", 1.9f, "easeType", "easeInSine", "onupdatetarget", this.gameObject , "onupdate", "MoveGuiElement"));
			
			yield return new WaitForSeconds(.4f);
			yield return new WaitForSeconds(.6f);

			planetCloudsAnim[0].SetTrigger("idle");
			yield return new WaitForSeconds(1.05f);

			background.sprite = bgArea2;
		}
		if(GameHandler.instance.GameDataInHandler.PlanetNr == 31)
		{
			planetsImages[1].sprite = planetSprites_3[planetNext];
			clouds[1].sprite = cloudsArea3;
			clouds[1].transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);

			for(int i = minerals.Length/2; i < minerals.Length; i++)
			{
				yield return null;
				minerals[i].sprite = mineralsArea3;
			}

			planetGlow[1].sprite = glowArea3;

			newAreaBg.color = new Color(newAreaBg.color.r, newAreaBg.color.g, newAreaBg.color.b, 0f);
			newAreaBg.sprite = bgArea3;
			cloudsShadow[1].SetActive(false);
			planetCloudsAnim[1].SetTrigger("idle");
			iTween.ValueTo(newAreaBg.gameObject, iTween.Hash("from", newAreaBg.color, "to",
					new Color(newAreaBg.color.r, newAreaBg.color.g, newAreaBg.color.b, 1),
					"time", 1.9f, "easeType", "easeInSine", "onupdatetarget", this.gameObject , "onupdate", "MoveGuiElement"));

			yield return new WaitForSeconds(.4f);
			yield return new WaitForSeconds(.6f);

			planetCloudsAnim[0].SetTrigger("idle");
			yield return new WaitForSeconds(1.05f);

			background.sprite = bgArea3;
		}
		if(GameHandler.instance.GameDataInHandler.PlanetNr == 41)
		{
			planetsImages[1].sprite = planetSprites_4[planetNext];
			clouds[1].sprite = cloudsArea4;
			clouds[1].transform.localScale = new Vector3(1.35f, 1.35f, 1.35f);

			for(int i = minerals.Length/2; i < minerals.Length; i++)
			{
				yield return null;
				minerals[i].sprite = mineralsArea4;
			}

			planetGlow[1].sprite = glowArea4;

			newAreaBg.sprite = bgArea4;
			newAreaBg.color = new Color(newAreaBg.color.r, newAreaBg.color.g, newAreaBg.color.b, 0f);
			cloudsShadow[1].SetActive(false);
			planetCloudsAnim[1].SetTrigger("idle");
			iTween.ValueTo(newAreaBg.gameObject, iTween.Hash("from", newAreaBg.color, "to",
					new Color(newAreaBg.color.r, newAreaBg.color.g, newAreaBg.color.b, 1),
					"time", 1.9f, "easeType", "easeInSine", "onupdatetarget", this.gameObject , "onupdate", "MoveGuiElement"));

			yield return new WaitForSeconds(.4f);
			yield return new WaitForSeconds(.6f);
		
			planetCloudsAnim[0].SetTrigger("idle");
			yield return new WaitForSeconds(1.05f);

			background.sprite = bgArea4;
		}
	}

	/// <summary>
	/// Update callback for the fade; despite its name the value is a Color, written straight to
	/// newAreaBg.
	/// </summary>
	public void MoveGuiElement(Color position)
	{
		newAreaBg.color = position;
	}

	/// <summary>
	/// Moves to the next planet. It resets the bot count, raises the planet level, increments
	/// PlanetNr and records a new maximum. It then refills the minerals, turns the manager off,
	/// restores the manual buttons and plays the planet animation.
	/// </summary>
	public void GoToNewPlanet()
	{
		StartCoroutine(AreaJustChanged());
		happenedOnce = false;
		GameUI.instance.mineralsLeftInPlanet.color = Color.white;
		GameUI.instance.PlanetEmptyButtonFade();
		GameHandler.instance.SetBotsInPlanets(0);
		GameHandler.instance.IncreasePlanetLevel(GameHandler.instance.GameDataInHandler.PlanetMineralsMaxMultiplier);
		GameHandler.instance.AddPlanetNr(1);
		FacebookManager.instance.LogComeToPlanetEvent(GameHandler.instance.GameDataInHandler.PlanetNr);

		if(GameHandler.instance.GameDataInHandler.PlanetNr > GameHandler.instance.GameDataInHandler.MaxPlanetReached)
		{
			GameHandler.instance.SetMaxPlanet(GameHandler.instance.GameDataInHandler.PlanetNr);
		}

		cargoObj.BotsAmountChanged();
		
		// Read after IncreasePlanetLevel, so the refill uses whatever maximum that call leaves.
		GameHandler.instance.SetCurrentPlanetMinerals(GameHandler.instance.GameDataInHandler.PlanetMineralsMax);

		// A manager does not carry over to the new planet, so the collect and buy-manager buttons
		// are shown again.
		GameHandler.instance.PlanetManagerChange(false);
		GameUI.instance.collectMineralsBtn.gameObject.SetActive(true);
		GameUI.instance.planetManagerBtn.gameObject.SetActive(true);
		GameUI.instance.planetManagerImage.gameObject.SetActive(false);
		planet1.SetActive(true);
		//SETTING NEW PLANET!

		SwitchPlanet();
		AudioHandler.instance.SwitchPlanetSfx();
		GameUI.instance.UpdateUI();
	}

	/// <summary>
	/// Refreshes the preview first so the values BuyBotsUpgrade applies match what the opened panel
	/// shows.
	/// </summary>
	public void OpenBotsUpgradePanel()
	{
		UpdateBotsUpgradeUI();
		GameUI.instance.WorldButtonClick();
	}

	/// <summary>
	/// Planets 1–10 map to area 0, 11–20 to 1, 21–30 to 2, 31–40 to 3 and 41 and above to 4. A
	/// PlanetNr of 0 or less also gives 0.
	/// </summary>
	int DetermineArea()
	{
		int area = 0;

		if(GameHandler.instance.GameDataInHandler.PlanetNr > 0)
			area = 0;
		if(GameHandler.instance.GameDataInHandler.PlanetNr >= 11)
			area = 1;
		if(GameHandler.instance.GameDataInHandler.PlanetNr >= 21)
			area = 2;
		if(GameHandler.instance.GameDataInHandler.PlanetNr >= 31)
			area = 3;
		if(GameHandler.instance.GameDataInHandler.PlanetNr >= 41)
			area = 4;

		return area;
	}
}
