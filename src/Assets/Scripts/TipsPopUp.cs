/*
 * Tip carousel popup that shows a localized title, a description, a position label such as 3/5 and
 * an animated image sequence for the current tip. Previous and Next wrap around the five tips, and
 * each change builds a new ImagesAnimator that Update advances every frame. Opening the popup also
 * records in PlayerPrefs that tips were shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TipsPopUp : MonoBehaviour
{
    public Text TipTitle;
    public Text TipNumber;
    public Text Description;

    private Image _imageDescription;

    private ImagesAnimator _imageAnimator;

    private int _currentTipNumber = 1;
    /// <summary>
    /// Tips are numbered from 1 to _numberOfTips; 0 never stays as the current number.
    /// </summary>
    private int _numberOfTips = 5;

    void Start()
    {
        // Searches the active child Images for the one named ImageDescription; with no break in
        // the loop the last match wins, and a missing image only logs an error.
        if (!_imageDescription)
        {
            var images = gameObject.GetComponentsInChildren<Image>();

            for (int i = 0; i < images.Length; i++)
            {
                if (images[i].name == "ImageDescription")
                {
                    _imageDescription = images[i];
                }
            }

            if (!_imageDescription)
            {
                Debug.LogError("There needs to be an Image script on the ImageDescription.");
            }
        }

        TipTitle.text = LocalizationManager.Instance.GetResourceString("TipTitle");
        ChangeTipDependingOnNumber(_currentTipNumber, this);
    }

    private void OnEnable()
    {
        // GetInt returns 0 when the key is missing, so the flag is written once and then stays 1.
        if (PlayerPrefs.GetInt("HasAlreadyShownTipsPopUp") == 0)
        {
            PlayerPrefs.SetInt("HasAlreadyShownTipsPopUp", 1);
        }

        // OnEnable runs before Start on first activation, when no animator exists yet; on later
        // openings the current tip's animation is reset.
        if (_imageAnimator != null)
        {
            _imageAnimator.ResetAnimation();
        }
    }

    public void PreviousTip()
    {
        _currentTipNumber--;

        // Wraps from the first tip to the last: 1 becomes 0, then 5.
        if (_currentTipNumber == 0)
        {
            _currentTipNumber = _numberOfTips;
        }

        ChangeTipDependingOnNumber(_currentTipNumber, this);
    }

    public void NextTip()
    {
        _currentTipNumber++;

        // Wraps from the last tip to the first: 5 becomes 6, then 1.
        if (_currentTipNumber > _numberOfTips)
        {
            _currentTipNumber = 1;
        }

        ChangeTipDependingOnNumber(_currentTipNumber, this);
    }

    /// <summary>
    /// Static, so it takes the popup instance to reach ChangeTip and _numberOfTips. Each tip number
    /// maps to two or three sprite paths and a localized string with a matching key; for example, 2
    /// gives tip2_0, tip2_1 and Tip2.
    /// </summary>
    private static void ChangeTipDependingOnNumber(int currentTipNumber, TipsPopUp thisObject)
    {
        List<string> imageDescriptionPath = new List<string>();
        var description = String.Empty;

        switch (currentTipNumber)
        {
            case 1:
                imageDescriptionPath.Add("Sprites/Help/tip1_0");
                imageDescriptionPath.Add("Sprites/Help/tip1_1");
                imageDescriptionPath.Add("Sprites/Help/tip1_2");
                description = LocalizationManager.Instance.GetResourceString("Tip1");
                break;
            case 2:
                imageDescriptionPath.Add("Sprites/Help/tip2_0");
                imageDescriptionPath.Add("Sprites/Help/tip2_1");
                description = LocalizationManager.Instance.GetResourceString("Tip2");
                break;
            case 3:
                imageDescriptionPath.Add("Sprites/Help/tip3_0");
                imageDescriptionPath.Add("Sprites/Help/tip3_1");
                imageDescriptionPath.Add("Sprites/Help/tip3_2");
                description = LocalizationManager.Instance.GetResourceString("Tip3");
                break;
            case 4:
                imageDescriptionPath.Add("Sprites/Help/tip4_0");
                imageDescriptionPath.Add("Sprites/Help/tip4_1");
                imageDescriptionPath.Add("Sprites/Help/tip4_2");
                description = LocalizationManager.Instance.GetResourceString("Tip4");
                break;
            case 5:
                imageDescriptionPath.Add("Sprites/Help/tip5_0");
                imageDescriptionPath.Add("Sprites/Help/tip5_1");
                imageDescriptionPath.Add("Sprites/Help/tip5_2");
                description = LocalizationManager.Instance.GetResourceString("Tip5");
                break;
            // Reached only for numbers outside 1 to 5, which PreviousTip and NextTip never
            // produce.
            default:
                imageDescriptionPath.Add("Sprites/grille");
                imageDescriptionPath.Add("Sprites/grille 6");
                description = "new description" + currentTipNumber;
                break;
        }

        thisObject.ChangeTip(description, currentTipNumber.ToString() + "/" + thisObject._numberOfTips, imageDescriptionPath);
    }

    private void ChangeTip(string description, string tipNumber, List<string> descriptionImagePaths)
    {
        // A new animator replaces the old one, so the previous tip's image sequence is dropped.
        _imageAnimator = new ImagesAnimator(_imageDescription, descriptionImagePaths);
        TipNumber.text = tipNumber;
        Description.text = description;
    }

    void Update()
    {
        if (_imageAnimator != null)
        {
            _imageAnimator.Update();
        }
    }
}
