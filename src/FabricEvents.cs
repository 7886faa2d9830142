/*
 * Raises OnFabricMade so subscribed code reacts to the fabric animation.
 */
using UnityEngine;

public class FabricEvents : MonoBehaviour {
    public delegate void FabricMade();
    public event FabricMade OnFabricMade;

    public void FabricAnimation() {
        OnFabricMade();
    }
}
