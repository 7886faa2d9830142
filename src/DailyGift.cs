/*
 * Runs a daily reward calendar whose current slot number and last claim time are stored in
 * GameHandler's game data. Start checks that timestamp. A coroutine then waits for the main UI
 * state before it highlights the current slot and opens the panel. Claiming pays out by slot
 * index, advances the slot with wrap-around, and saves the claim time.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ChipsModel {
    [Newtonsoft.Json.JsonProperty] public int xWhat { get; set; }
    [Newtonsoft.Json.JsonProperty] public float time { get; set; }
    [Newtonsoft.Json.JsonProperty] public bool boosted { get; set; }
    [Newtonsoft.Json.JsonProperty] public int amount { get; set; }
}

public class DailyGift : MonoBehaviour {
    public Color takenColor, standartColor;
    public Image[] rewards;
    public Sprite todaysReward, normalSprite;
    public Button claimReward;
    public Text buttonText;

    /// <summary>
    /// The gift opens when the stored gift day differs from today's date, or on the first
    /// run before the "FirstTime" flag is set.
    /// </summary>
    void Start() {
        if (GameHandler.instance.GameDataInHandler.TimeStampGift.Date != DateTime.Now.Date || PlayerPrefs.GetInt("FirstTime") == 0) {
            StartCoroutine(WaitTillShowDailyBonus());
            PlayerPrefs.SetInt("FirstTime", 1);
        }
    }
    /// <summary>
    /// Polls once per frame until GameUI reaches its main state, then waits a quarter second, greys
    /// the claimed slots, swaps today's slot to the highlight sprite and opens the panel. The break
    /// ends the coroutine, so the panel opens only once.
    /// </summary>
    IEnumerator WaitTillShowDailyBonus() {
        while (true) {
            yield return null;
            Debug.Log("CURR STATE : " + GameUI.instance.CurrentState);
            if (GameUI.instance.CurrentState == GameUI.State.InMain) {
                yield return new WaitForSeconds(.25f);
                UpdateRewardPanel();
                for (int i = 0; i < rewards.Length; i++) {
                    if (i == GameHandler.instance.GameDataInHandler.RewardNr) {
                        rewards[i].sprite = todaysReward;
                    }
                }
                GameUI.instance.OpenDailyBonus();
                break;
            }
        }
    }
    public void TakeReward() {
        AudioHandler.instance.PlayAddToInventorySfx();
        // The last slot is greyed here because the wrap below resets RewardNr to 0, and
        // UpdateRewardPanel only greys indices below RewardNr. With 14 slots, claiming slot 13
        // would otherwise leave it unmarked.
        if (GameHandler.instance.GameDataInHandler.RewardNr == rewards.Length - 1) {
            rewards[GameHandler.instance.GameDataInHandler.RewardNr].sprite = normalSprite;
            rewards[GameHandler.instance.GameDataInHandler.RewardNr].color = takenColor;
            rewards[GameHandler.instance.GameDataInHandler.RewardNr].gameObject.transform.Find("gift").gameObject.GetComponent<Image>().color = takenColor;
            rewards[GameHandler.instance.GameDataInHandler.RewardNr].gameObject.transform.Find("checkMark").gameObject.GetComponent<Image>().color = standartColor;
        }

        // Pays by slot index. Slots 1, 5, 9 and 13 grant chips with multipliers 2, 4, 10 and 50.
        // The other slots add super cash, rising from 20 to 65. An index outside 0–13 pays
        // nothing.
        switch (GameHandler.instance.GameDataInHandler.RewardNr) {
            case 0:
                GameHandler.instance.AddSuperCash(20);
                break;
            case 1:
                AddChipxX(2);
                GameUI.instance.BoosterAdded();
                break;
            case 2:
                GameHandler.instance.AddSuperCash(25);
                break;
            case 3:
                GameHandler.instance.AddSuperCash(30);
                break;
            case 4:
                GameHandler.instance.AddSuperCash(35);
                break;
            case 5:
                AddChipxX(4);
                GameUI.instance.BoosterAdded();
                break;
            case 6:
                GameHandler.instance.AddSuperCash(40);
                break;
            case 7:
                GameHandler.instance.AddSuperCash(45);
                break;
            case 8:
                GameHandler.instance.AddSuperCash(50);
                break;
            case 9:
                AddChipxX(10);
                GameUI.instance.BoosterAdded();
                break;
            case 10:
                GameHandler.instance.AddSuperCash(55);
                break;
            case 11:
                GameHandler.instance.AddSuperCash(60);
                break;
            case 12:
                GameHandler.instance.AddSuperCash(65);
                break;
            case 13:
                AddChipxX(50);
                GameUI.instance.BoosterAdded();
                break;
        }
        // Advances or wraps the slot: with 14 slots, RewardNr 4 becomes 5, while 13 returns to 0.
        if (GameHandler.instance.GameDataInHandler.RewardNr + 1 < rewards.Length) {
            GameHandler.instance.AddRewardedNr(+1);
        } else {
            GameHandler.instance.SetRewardedNr(0);
        }
        // Saving the current time as the gift timestamp makes Start skip the panel for the rest of
        // this calendar day.
        GameHandler.instance.SetTimeStampGift(DateTime.Now);
        claimReward.interactable = false;
        buttonText.text = LocalizationManager.instace.TranslateDynamicText("Dynamic.ComeTomorrow");
        UpdateRewardPanel();
    }
    /// <summary>
    /// Greys every slot below the current RewardNr and shows its check mark, using child objects
    /// named gift and checkMark. Slots at or above RewardNr are left unchanged.
    /// </summary>
    public void UpdateRewardPanel() {
        for (int i = 0; i < rewards.Length; i++) {
            if (i < GameHandler.instance.GameDataInHandler.RewardNr) {
                rewards[i].sprite = normalSprite;
                rewards[i].color = takenColor;
                rewards[i].gameObject.transform.Find("gift").gameObject.GetComponent<Image>().color = takenColor;
                rewards[i].gameObject.transform.Find("checkMark").gameObject.GetComponent<Image>().color = standartColor;
            }
        }
    }
    /// <summary>
    /// Adds one to amount on every stored chip with time 600 and multiplier x. If no chip matches,
    /// or the list is null, it adds a new entry with amount 1.
    /// </summary>
    void AddChipxX(int x) {
        bool hasTheChip = false;
        if (GameHandler.instance.GameDataInHandler.Chips != null) {
            foreach (var chip in GameHandler.instance.GameDataInHandler.Chips) {
                if (chip.time == 600 && chip.xWhat == x) {
                    chip.amount += 1;
                    hasTheChip = true;
                }
            }
        }
        if (!hasTheChip) {
            GameHandler.instance.AddChipsToList(new ChipsModel { time = 600, xWhat = x, amount = 1 });
        }
    }
}
