/*
 * On menu start, readies resources, activates social services, starts generating grids in the
 * background and plays the first music.
 */
using UnityEngine;

public class MenuScript : MonoBehaviour
{
    void Start()
    {
        ResourcesContainer.Instance.InitializeIfNeeded();
        SocialScript.Activate();
        GridCacheManager.Instance.StartGeneratingNew();

        var audioSource = GetComponent<AudioSource>();
        audioSource.clip = ResourcesContainer.Instance.Music1;
        audioSource.Play();
    }
}
