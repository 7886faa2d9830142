/*
 * Swaps the bot's Image sprite between the default and current sprites held by Planets.
 * DigAnimation raises the static OnBotsDig event for every subscriber, then restores the default
 * sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class BotBehaviour : MonoBehaviour
{
    public Sprite botWithRes;
    public delegate void BotsDig();
    public static event BotsDig OnBotsDig;

    public Sprite defaultSprite;
    Image botResImg;
    void OnEnable()
    {
        botResImg = GetComponent<Image>();
    }

    public void DigAnimation()
    {
        OnBotsDig();
        SwitchToDefaultPicture();
    }

    public void SwitchToDigPicture()
    {
        botResImg.sprite = Planets.instance.current_Scv;
    }

    public void SwitchToDefaultPicture()
    {
        botResImg.sprite = Planets.instance.defaultScv;
    }
}
