/*
 * Cycles a description Image through sprites loaded from Resources paths, stepping once more than
 * 1.5 seconds of frame time have accumulated. State -1 means the image is hidden; the first step
 * shows it, later steps swap sprites, and after the last one it hides and restarts.
 * TextImagesAnimator pairs the image with a Text shown while the image is hidden. The owner must
 * call Update every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ImagesAnimator
{
    protected Image _imageDescription;
    private List<Sprite> _imageDescriptionsSprites;
    private float _elapsedTime;
    protected int _animationState;

    /// <summary>
    /// Lets a subclass set its own fields before calling InitializeImagesAnimator.
    /// </summary>
    public ImagesAnimator(){ }

    public ImagesAnimator(Image imageDescription, List<string> descriptionImagesPaths)
    {
        InitializeImagesAnimator(imageDescription, descriptionImagesPaths);
    }

    protected void InitializeImagesAnimator(Image imageDescription, List<string> descriptionImagesPaths)
    {
        _imageDescription = imageDescription;

        _imageDescriptionsSprites = new List<Sprite>();
        foreach (var descriptionImagesPath in descriptionImagesPaths)
        {
            Sprite sprite = Resources.Load<Sprite>(descriptionImagesPath);
            _imageDescriptionsSprites.Add(sprite);
        }

        ResetAnimation();
        _elapsedTime = 0;
    }

    public void Update()
    {
        // An empty path list never starts the cycle, so the image stays hidden.
        if (_imageDescriptionsSprites!= null && _imageDescriptionsSprites.Count > 0)
        {
            _elapsedTime += Time.deltaTime;
            if (_elapsedTime > 1.5f)
            {
                UpdateAnimation();
            }
        }
    }

    void UpdateAnimation()
    {
        PreUpdateAnimation();

        _elapsedTime = 0;
        // With three sprites the states run -1, 0, 1, 2, then back to -1, each lasting about 1.5
        // seconds.
        if (_animationState >= _imageDescriptionsSprites.Count - 1)
        {
            ResetAnimation();
        }
        else
        {
            _animationState++;
            _imageDescription.sprite = _imageDescriptionsSprites[_animationState];
        }
    }

    protected virtual void PreUpdateAnimation()
    {
        if (_animationState == -1)
        {
            _imageDescription.gameObject.SetActive(true);
        }
    }

    public virtual void ResetAnimation()
    {
        _animationState = -1;
        _imageDescription.gameObject.SetActive(false);
    }
}

public class TextImagesAnimator : ImagesAnimator
{
    private Text _description;

    public TextImagesAnimator(Text description, Image imageDescription, List<string> descriptionImagesPaths)
    {
        _description = description;
        InitializeImagesAnimator(imageDescription, descriptionImagesPaths);
    }

    protected override void PreUpdateAnimation()
    {
        if (_animationState == -1)
        {
            _description.gameObject.SetActive(false);
            _imageDescription.gameObject.SetActive(true);
        }
    }

    public override void ResetAnimation()
    {
        _animationState = -1;
        _description.gameObject.SetActive(true);
        _imageDescription.gameObject.SetActive(false);
    }
}
