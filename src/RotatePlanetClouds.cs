/*
 * Rotates this object endlessly about its z-axis via iTween.
 */
using UnityEngine;

public class RotatePlanetClouds : MonoBehaviour
{

    void Start()
    {
        iTween.RotateBy(gameObject, iTween.Hash("amount", Vector3.forward, "speed", 0.2, "looptype", iTween.LoopType.loop));
    }

}
