using UnityEngine;

/// <summary>
/// On the object tagged "tutorial". The first tap (a factory or the collect button) sets clicked,
/// the cargo ship's tap sets cargoClicked; the hand points at the next step until both are done.
/// The object stays active until then, since the callers find it by its tag.
/// </summary>
public class Tutorial : MonoBehaviour
{
    public bool clicked;
    public bool cargoClicked;

    // No hand set yet: the first ShowHand sets them all.
    private int shownStep = -2;

    void Start()
    {
        if (GameHandler.instance.GameDataInHandler.TutorialWatched)
        {
            ShowHand(-1);
            gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (!clicked)
        {
            ShowHand(0);
        }
        else if (!cargoClicked)
        {
            ShowHand(1);
        }
        else
        {
            ShowHand(-1);
            GameHandler.instance.SetTutorialWatched(true);
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows tutorialHand[step] and hides the others; -1 hides them all.
    /// </summary>
    void ShowHand(int step)
    {
        if (step == shownStep)
        {
            return;
        }
        shownStep = step;
        GameObject[] hands = GameUI.instance.tutorialHand;
        for (int i = 0; i < hands.Length; i++)
        {
            hands[i].SetActive(i == step);
        }
    }
}
