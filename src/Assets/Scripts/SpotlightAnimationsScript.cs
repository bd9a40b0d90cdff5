/*
 * Forwards Awake, with the sprite prefab, and each frame's Update to the shared spotlight
 * animation manager.
 */
using UnityEngine;

public class SpotlightAnimationsScript : MonoBehaviour
{
    public GameObject PrefabSprite;

    void Awake()
    {
        SpotlightAnimationManager.Instance.Initialize(PrefabSprite);
    }

    void Update()
    {
        SpotlightAnimationManager.Instance.Update();
    }
}
