/*
 * Turns a menu choice code into mode settings in ApplicationModel and loads the game scene,
 * charging credits first for ranked codes. It also handles returning to the menu scene, either
 * saving or deleting the stored grid.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class OpenSudoku : MonoBehaviour {

	public static void TryLoadNewSudoku(int difficulty)
	{
		// Codes 20-29 and 10-19 choose a ranked mode and are reduced to the plain code, so 23
		// becomes a ranked with-power Hard grid. Here the grid loads only through the modal's
		// PayAndLoadNewSudoku callback.
		if ((difficulty >= 20) && (difficulty <= 29))
		{
			ApplicationModel.RankedMode = RankedMode.WithPower;
			difficulty -= 20;
			CreditsModalPanel.Instance().ChoiceNewRankedGrid("RankedWithPower", "RankedWithPowerDescription", CreditManager.COST_RANKED_WITH_POWER, PayAndLoadNewSudoku, difficulty);
		}
		else if ((difficulty >= 10) && (difficulty <= 19))
		{
			ApplicationModel.RankedMode = RankedMode.NoPower;
			difficulty -= 10;
			CreditsModalPanel.Instance().ChoiceNewRankedGrid("RankedNoPower", "RankedNoPowerDescription", CreditManager.COST_RANKED_NO_POWER, PayAndLoadNewSudoku, difficulty);
		}
		else
		{
			ApplicationModel.RankedMode = RankedMode.None;
			LoadNewSudoku(difficulty);
		}
	}

	private static void PayAndLoadNewSudoku(int difficulty, int creditPrice)
	{
		// When the credits can't be removed, nothing loads and the ranked mode set earlier stays.
		if (CreditManager.Instance.TryRemoveCredits(creditPrice))
		{
			LoadNewSudoku(difficulty);
		}
	}

	private static void LoadNewSudoku(int difficulty)
	{
		// Code 0 resumes the saved grid; with no saved file, GridIsResumed is false and Mode and
		// Difficulty keep their previous values, yet the scene still loads. Codes 1-4 are Normal
		// difficulties, 5 is Time Attack and 6 is Creation.
		if (difficulty == 0)
		{
			bool load = SaveLoad.Instance.GridLoad();
			ApplicationModel.GridIsResumed = load;
			if (load)
			{
				ApplicationModel.Mode = SaveLoad.Instance.GridToLoad.Mode;
				ApplicationModel.Difficulty = SaveLoad.Instance.GridToLoad.Difficulty;
			}
		}
		else
		{
			ApplicationModel.GridIsResumed = false;
			if (difficulty < 5)
			{
				ApplicationModel.Mode = Mode.Normal;
				if (difficulty == 1)
					ApplicationModel.Difficulty = Difficulty.Easy;
				if (difficulty == 2)
					ApplicationModel.Difficulty = Difficulty.Medium;
				if (difficulty == 3)
					ApplicationModel.Difficulty = Difficulty.Hard;
				if (difficulty == 4)
					ApplicationModel.Difficulty = Difficulty.Devil;
			}
			else
			{
				if (difficulty == 5)
				{
					ApplicationModel.Mode = Mode.TimeAttack;
					ApplicationModel.TimeAttackLevel = 0;
				}
				if (difficulty == 6)
				{
					ApplicationModel.Mode = Mode.Creation;
					ApplicationModel.CreationNbErrors = 0;
				}
			}
		}
		SceneManager.LoadScene(1);
	}

	public static void ReturnMenu(int saveGrid)
	{
		// Leaving a ranked game always deletes its saved grid and puts a StoredCreditManager back
		// in place.
		if (ApplicationModel.RankedMode != RankedMode.None)
		{
			saveGrid = 1;
			ApplicationModel.RankedMode = RankedMode.None;
			CreditManager.ChangeInstance(new StoredCreditManager());
		}
		// 0 saves the grid, 1 deletes it, and any other value leaves the file as it is.
		switch (saveGrid)
		{
			case 0:
				SaveLoad.Instance.GridSave();
				break;
			case 1:
				SaveLoad.Instance.GridRemove();
				break;
		}
		SceneManager.LoadScene(0);
	}

}
