/*
 * Handles clicks on the number and Clear buttons. Each click writes into the statically held
 * selected cell, then asks GridScript to refresh the number buttons and check for game over.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class NumberScript : MonoBehaviour, IPointerClickHandler
{
    public ButtonCommands ButtonCommand;
    public AudioSource AudioSource;

    public static Cell CurrentCell;

    /// <summary>
    /// The old cell loses focus before the new one gains it, so only one cell is focused at a time.
    /// </summary>
    public static void ChangeCurrentCell(Cell cell)
    {
        if (CurrentCell != null)
        {
            CurrentCell.LooseFocus();
        }
        CurrentCell = cell;
        CurrentCell.GainFocus();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Nothing happens with no selected cell or a frozen one.
        if (CurrentCell == null || CurrentCell.IsFrozenCell())
        {
            return;
        }

        int number = ButtonCommand == ButtonCommands.Clear ? 0 : (int)ButtonCommand + 1;
        CurrentCell.HandleInputNumber(number, WriteNumberMode.Normal);
        AudioSource.PlayOneShot(ResourcesContainer.Instance.GetNumberAudioClip(number));

        // In creation mode each invalid entry raises the error count and feeds
        // CreationErrorTimeMalus to the timer.
        if (ApplicationModel.Mode == Mode.Creation && !PowerScript.CheckIfValid(false))
        {
            ApplicationModel.CreationNbErrors++;
            ApplicationModel.Timer.UpdateTimer(ApplicationModel.CreationErrorTimeMalus);
        }

        GridScript.Instance.UpdateNumberIsOverState();
        GridScript.Instance.CheckAndStartGameOver();
    }

    internal void SetNumberIsOver(bool isOver)
    {
        var image = GetComponent<Image>();
        image.color = new Color(image.color.r, image.color.g, image.color.b, isOver ? 0.5f : 1f);
    }
}
