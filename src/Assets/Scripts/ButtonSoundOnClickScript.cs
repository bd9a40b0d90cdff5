/*
 * Plays the shared Select0 clip once, through the AudioSource fetched from this GameObject in
 * Start, on each click.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonSoundOnClickScript : MonoBehaviour, IPointerClickHandler
{
    private AudioSource _audioSource;

    void Start()
    {
        _audioSource = GetComponent<AudioSource>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        _audioSource.PlayOneShot(ResourcesContainer.Instance.Select0);
    }
}
