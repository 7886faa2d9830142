using UnityEngine;

/// <summary>
/// On the planet's Animator object. The "nextPlanet" clip calls SwitchAnimation through an
/// animation event, so the pictures switch while the new planet comes in.
/// </summary>
public class PlanetSwitcher : MonoBehaviour
{
    public delegate void PlanetSwitch();
    public static event PlanetSwitch OnPlanetSwitch;

    public void SwitchAnimation()
    {
        if (OnPlanetSwitch != null)
        {
            OnPlanetSwitch();
        }
    }
}
