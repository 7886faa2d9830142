/*
 * Makes the attached Button play the booster sound on every click.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddFunctionToButton : MonoBehaviour
{

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(() => AudioHandler.instance.PlayUseBoostSfx());
    }

}
