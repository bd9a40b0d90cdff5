/*
 * Handles taps on power buttons. The first three powers start a background job on a copy of the
 * grid and open a paid confirmation dialog with help images. On confirmation they charge credits
 * and apply the job's result; the fourth and fifth powers undo and redo grid moves. Each power
 * lazily gets one manager, so its thread object is reused across taps, and CheckIfValid runs the
 * same validity display synchronously.
 */
using Assets;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public class PowerScript : MonoBehaviour, IPointerClickHandler
{
    public PowerCommands PowerCommand;
    public AudioSource AudioSource;

    private Power1Manager _power1Manager;
    /// <summary>
    /// Created on first use and then kept, so repeated taps reuse one manager and its thread; the
    /// Power2Manager and Power3Manager properties below follow the same pattern.
    /// </summary>
    private Power1Manager Power1Manager
    {
        get
        {
            if (_power1Manager == null)
            {
                _power1Manager = new Power1Manager();
            }

            return _power1Manager;
        }
    }

    private Power2Manager _power2Manager;
    private Power2Manager Power2Manager
    {
        get
        {
            if (_power2Manager == null)
            {
                _power2Manager = new Power2Manager();
            }

            return _power2Manager;
        }
    }

    private Power3Manager _power3Manager;
    private Power3Manager Power3Manager
    {
        get
        {
            if (_power3Manager == null)
            {
                _power3Manager = new Power3Manager();
            }

            return _power3Manager;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The click sound plays for every command, undo and redo included.
        AudioSource.PlayOneShot(ResourcesContainer.Instance.Select);
        List<string> images = new List<string>();

        switch (PowerCommand)
        {
            case PowerCommands.Power1:
                // The check starts before the dialog opens so it can run while the player reads;
                // the confirm callback then only has to wait for it.
                Power1Manager.PreLoad();

                images.Add("Sprites/Help/verification_0");
                images.Add("Sprites/Help/verification_1");
                images.Add("Sprites/Help/verification_2");
                images.Add("Sprites/Help/verification_3");
                CreditsModalPanel.Instance().Choice("Power1Title", "Power1Description", images, CreditManager.COST_POWER_1, Power1);
                break;
            case PowerCommands.Power2:
                Power2Manager.PreLoad();

                images.Add("Sprites/Help/possibilities_0");
                images.Add("Sprites/Help/possibilities_1");
                CreditsModalPanel.Instance().Choice("Power2Title", "Power2Description", images, CreditManager.COST_POWER_2, Power2);
                break;
            case PowerCommands.Power3:
                Power3Manager.PreLoad();

                images.Add("Sprites/Help/solution_0");
                images.Add("Sprites/Help/solution_1");
                CreditsModalPanel.Instance().Choice("Power3Title", "Power3Description", images, CreditManager.COST_POWER_3, Power3);
                break;
            case PowerCommands.Power4:
                // Same-number highlighting is stopped for the selected cell before the undo and
                // restarted after it, since the undo can change what that cell shows; Count == 1
                // means the cell displays a single number.
                if (NumberScript.CurrentCell != null && NumberScript.CurrentCell.GetNumbersDisplayed().Count == 1)
                {
                    GridScript.Instance.StopSameNumberSelection(NumberScript.CurrentCell.GetCol(), NumberScript.CurrentCell.GetRow());
                }

                GridScript.Instance.CurrentGridUndo();

                if (NumberScript.CurrentCell != null && NumberScript.CurrentCell.GetNumbersDisplayed().Count == 1)
                {
                    NumberScript.CurrentCell.StartSameNumberSelection();
                }

                GridScript.Instance.UpdateNumberIsOverState();

                break;
            case PowerCommands.Power5:
                // Mirrors the undo branch, using redo.
                if (NumberScript.CurrentCell != null && NumberScript.CurrentCell.GetNumbersDisplayed().Count == 1)
                {
                    GridScript.Instance.StopSameNumberSelection(NumberScript.CurrentCell.GetCol(), NumberScript.CurrentCell.GetRow());
                }

                GridScript.Instance.CurrentGridRedo();

                if (NumberScript.CurrentCell != null && NumberScript.CurrentCell.GetNumbersDisplayed().Count == 1)
                {
                    NumberScript.CurrentCell.StartSameNumberSelection();
                }

                GridScript.Instance.UpdateNumberIsOverState();

                break;
            default:
                break;
        }
    }

    private void Power3()
    {
        // Credits are charged only when a cell is selected and does not show exactly one number;
        // && short-circuits, so a failed condition leaves credits untouched. This is the same
        // condition under which Power3Manager.PreLoad starts its thread.
        if (NumberScript.CurrentCell != null && NumberScript.CurrentCell.GetNumbersDisplayed().Count != 1 &&
            CreditManager.Instance.TryRemoveCredits(CreditManager.COST_POWER_3))
        {
            Power3Manager.WaitLoadAndApply();
        }
    }

    private void Power2()
    {
        // With too few credits TryRemoveCredits fails and the prepared result is never applied.
        if (CreditManager.Instance.TryRemoveCredits(CreditManager.COST_POWER_2))
        {
            Power2Manager.WaitLoadAndApply();
        }
    }

    private void Power1()
    {
        if (CreditManager.Instance.TryRemoveCredits(CreditManager.COST_POWER_1))
        {
            Power1Manager.WaitLoadAndApply();
        }
    }

    /// <summary>
    /// Validates the live grid on the calling thread instead of through a Power1Thread, then shows
    /// errors and frozen cells the same way; the global animation is always requested here.
    /// </summary>
    public static bool CheckIfValid(bool showNoErrorAnimation)
    {
        List<int> colsInError;
        List<int> rowsInError;
        var result = GridScript.Instance.CurrentGridIsValid(out colsInError, out rowsInError);

        // The instance property shares the type's name, so global:: selects the class to reach its
        // static method.
        global::Power1Manager.ApplyGridIsValid(showNoErrorAnimation, true, result, colsInError, rowsInError);

        return result;
    }
}
