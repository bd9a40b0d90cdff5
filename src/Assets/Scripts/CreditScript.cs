/*
 * Shows CreditManager's current credit count in the attached Text, refreshed every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditScript : MonoBehaviour
{
  private Text _textToDisplay;


  private void Start()
  {
    _textToDisplay = GetComponent<Text>();
  }

  private void Update()
  {
    _textToDisplay.text = CreditManager.Instance.CreditsToDisplay.ToString();
  }
}
