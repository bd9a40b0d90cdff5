/*
 * Runs one reusable credit-spending dialog found in the scene. Each call activates the panel,
 * finds the Yes and description images by child name once, and rewires both buttons so they close
 * the panel after their handlers. Yes is dimmed and disabled when CreditManager says the price
 * can't be paid. Choice also starts a text/image slideshow that Update advances; the ranked-grid
 * variant clears it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

///
/// display a panel which prompts the user for a Yes/No response and allows a custom
/// callback for the yes button.
/// 
public class CreditsModalPanel : MonoBehaviour
{
    public Text Title;
    public Text Description;
    public Text Price;
    public Button YesButton;
    public Button NoButton;
    public GameObject ModalPanelObject;
    private Image _imageDescription;
    private Image _yesSprite;
    TextImagesAnimator _textImageAnimator;
    
    /// <summary>
    /// Unity's overloaded bool test treats a destroyed panel as missing, so Instance searches
    /// again.
    /// </summary>
    static CreditsModalPanel _modalPanel;

    /// <summary>
    /// FindObjectOfType runs only while the cache is empty; if no active panel exists, this logs an
    /// error and returns null.
    /// </summary>
    public static CreditsModalPanel Instance()
    {
        if (!_modalPanel)
        {
            _modalPanel = FindObjectOfType(typeof(CreditsModalPanel)) as CreditsModalPanel;
            if (!_modalPanel)
                Debug.LogError("There needs to be one active CreditsModalPanel script on a GameObject in your scene.");
        }

        return _modalPanel;
    }

    public void Choice(string titleKey, string descriptionKey, List<string> descriptionImagesPaths, int price, UnityAction yesEvent)
    {
        ModalPanelObject.SetActive(true);
        
        // Images are matched by GameObject name; if ButtonYes or ImageDescription is renamed, the
        // fields stay null and the later colour or visibility steps fail.
        if (!_yesSprite || !_imageDescription)
        {
            Image[] imageFound = ModalPanelObject.GetComponentsInChildren<Image>();
            for (int i = 0; i < imageFound.Length; i++)
            {
                if (imageFound[i].name == "ButtonYes") _yesSprite = imageFound[i];
                if (imageFound[i].name == "ImageDescription") _imageDescription = imageFound[i];
            }
            if (!_yesSprite) Debug.LogError("There needs to be an Image script on the yes button.");
            if (!_imageDescription) Debug.LogError("There needs to be an Image script on the ImageDescription.");
        }

        // A fresh animator replaces any previous slideshow, and its setup immediately shows the
        // text and hides the image.
        _textImageAnimator = new TextImagesAnimator(Description, _imageDescription, descriptionImagesPaths);

        // Clearing first stops handlers from earlier calls firing too; listeners run in the order
        // added, so yesEvent runs before the panel closes.
        YesButton.onClick.RemoveAllListeners();
        YesButton.onClick.AddListener(yesEvent);
        YesButton.onClick.AddListener(ClosePanel);
        // Only alpha changes, from 1 to 0.5, so the button keeps its own tint.
        if (CreditManager.Instance.CanPayPowerCost(price))
        {
            YesButton.interactable = true;
            _yesSprite.color = new Color(_yesSprite.color.r, _yesSprite.color.g, _yesSprite.color.b, 1f);
        }
        else
        {
            YesButton.interactable = false;
            _yesSprite.color = new Color(_yesSprite.color.r, _yesSprite.color.g, _yesSprite.color.b, 0.5f);
        }

        NoButton.onClick.RemoveAllListeners();
        NoButton.onClick.AddListener(ClosePanel);

        Title.text = LocalizationManager.Instance.GetResourceString(titleKey);
        Description.text = LocalizationManager.Instance.GetResourceString(descriptionKey);
        Price.text = price.ToString();
    }

    /// <summary>
    /// Same dialog for buying a ranked grid, with no slideshow and a Yes handler that receives
    /// difficulty and price.
    /// </summary>
    public void ChoiceNewRankedGrid(string titleKey, string descriptionKey, int price, UnityAction<int, int> yesEvent, int difficulty)
    {
        ModalPanelObject.SetActive(true);

        if (!_yesSprite || !_imageDescription)
        {
            Image[] imageFound = ModalPanelObject.GetComponentsInChildren<Image>();
            for (int i = 0; i < imageFound.Length; i++)
            {
                if (imageFound[i].name == "ButtonYes") _yesSprite = imageFound[i];
                if (imageFound[i].name == "ImageDescription") _imageDescription = imageFound[i];
            }
            if (!_yesSprite) Debug.LogError("There needs to be an Image script on the yes button.");
            if (!_imageDescription) Debug.LogError("There needs to be an Image script on the ImageDescription.");
        }

        // Dropping the animator stops Update cycling images, so the text stays shown and the image
        // hidden.
        _textImageAnimator = null;
        Description.gameObject.SetActive(true);
        _imageDescription.gameObject.SetActive(false);

        YesButton.onClick.RemoveAllListeners();
        // Captures the values at call time, e.g. difficulty 2 and price 50 invoke yesEvent(2, 50).
        YesButton.onClick.AddListener(() => yesEvent(difficulty, price));
        YesButton.onClick.AddListener(ClosePanel);
        if (CreditManager.Instance.CanPayPowerCost(price))
        {
            YesButton.interactable = true;
            _yesSprite.color = new Color(_yesSprite.color.r, _yesSprite.color.g, _yesSprite.color.b, 1f);
        }
        else
        {
            YesButton.interactable = false;
            _yesSprite.color = new Color(_yesSprite.color.r, _yesSprite.color.g, _yesSprite.color.b, 0.5f);
        }

        NoButton.onClick.RemoveAllListeners();
        NoButton.onClick.AddListener(ClosePanel);

        Title.text = LocalizationManager.Instance.GetResourceString(titleKey);
        Description.text = LocalizationManager.Instance.GetResourceString(descriptionKey);
        Price.text = price.ToString();
    }

    void ClosePanel()
    {
        ModalPanelObject.SetActive(false);
    }

    void Update()
    {
        if (_textImageAnimator != null)
        {
            _textImageAnimator.Update();
        }
    }
}
