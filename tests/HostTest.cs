/*
 * Base class for the host tests. Its static constructor starts the host once in a fresh temporary
 * data folder. The instance constructor, which xUnit runs before each test, resets sign-in, the
 * sound setting, the saved grid and the credits to 1000, then reloads the menu. Helpers drive the
 * host by its text commands and read the state back from its printed cell tokens and from the live
 * grid.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays through the example host's scenes, from the menu, with known credits and no saved grid.
public abstract class HostTest
{
    static HostTest()
    {
        // Host.Start runs once per process, so all test classes share this folder, and only the
        // per-test resets keep them apart.
        Host.Start(Path.Combine(Path.GetTempPath(), "sudoku-tests-" + Guid.NewGuid()));
    }

    protected HostTest()
    {
        // The Social stub keeps its user and flags across tests, so they are reset here.
        Social.localUser.authenticated = false;
        LocalUser.SignInFails = false;
        PlayerPrefs.SetInt("soundsOn", 1);
        SaveLoad.Instance.GridRemove();
        SetCredits(1000);
        Host.LoadScene(Scenes.Menu);
    }

    protected static string Play(params string[] commands)
    {
        var output = new StringWriter();
        var console = Console.Out;
        // The captured output includes the '>' echo line of each command, and the finally block
        // restores the console even if a command throws.
        Console.SetOut(output);
        try
        {
            foreach (var command in commands)
            {
                Host.Execute(command);
            }
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    protected static void SetCredits(int credits)
    {
        // The credits file holds the four BitConverter bytes of the int; a new StoredCreditManager
        // then takes over as CreditManager.Instance.
        File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "credits_do_not_delete"), BitConverter.GetBytes(credits));
        CreditManager.ChangeInstance(new StoredCreditManager());
    }

    protected static int Credits { get { return CreditManager.Instance.CreditsToDisplay; } }
    protected static int StoredCredits { get { return new StoredCreditManager().GetPlayerCredits(); } }
    protected static ExtendedGridObject CurrentGrid { get { return GridScript.Instance.CurrentGridObject; } }

    protected static GameObject Find(string name) { return GameObject.Find(name); }
    protected static string TextOf(string name) { return Find(name).GetComponent<Text>().text; }
    protected static bool Interactable(string name) { return Find(name).GetComponent<Button>().interactable; }

    protected static int Solution(int col, int row) { return CurrentGrid.GridSolution[col, row][0]; }

    // A cell as the host shows it: big numbers, (pencil marks), then its flags.
    protected static string Cell(int col, int row) { return Host.CellToken(Find("Cell " + col + " " + row)); }
    /// <summary>
    /// TrimEnd strips only the trailing flag characters, leaving digits, parentheses or '.'.
    /// </summary>
    protected static string Numbers(int col, int row) { return Cell(col, row).TrimEnd('#', '!', '*', '=', '+'); }

    protected static bool Involved(int col, int row, int col2, int row2)
    {
        // Example: (4,1) and (3,0) share a block, since 4/3 = 3/3 = 1 and 1/3 = 0/3 = 0, so they
        // are involved; a cell is never involved with itself.
        return (col != col2 || row != row2) && (col == col2 || row == row2 || (col / 3 == col2 / 3 && row / 3 == row2 / 3));
    }

    protected static IEnumerable<int[]> AllCells()
    {
        // Index i gives column i % 9 and row i / 9, so index 10 is (1,1).
        return Enumerable.Range(0, 81).Select(i => new[] { i % 9, i / 9 });
    }

    protected static IEnumerable<int[]> OpenCells()
    {
        return AllCells().Where(c => !CurrentGrid.CurrentGrid[c[0], c[1]].IsStartingCell);
    }

    // The numbers that no starting cell of the row, column or block holds.
    protected static List<int> Candidates(int col, int row)
    {
        var taken = AllCells().Where(c => Involved(col, row, c[0], c[1]) && CurrentGrid.CurrentGrid[c[0], c[1]].IsStartingCell)
            .Select(c => CurrentGrid.CurrentGrid[c[0], c[1]][0]);
        // Except also drops duplicates and keeps the numbers 1 to 9 in ascending order.
        return Enumerable.Range(1, 9).Except(taken).ToList();
    }

    protected static string Enter(int col, int row, int number)
    {
        return Play("cell " + col + " " + row, "click Button" + (number == 0 ? "Clear" : number.ToString()));
    }

    protected static string FillSolution()
    {
        // ToList fixes the list of open cells before the first entry.
        return string.Concat(OpenCells().ToList().Select(c => Enter(c[0], c[1], Solution(c[0], c[1]))));
    }
}
