/*
 * Exercises the game scene through the host's text commands. Each test starts at the menu with
 * 1000 credits and no saved grid, then picks a mode. It enters numbers, uses powers, undo, the
 * timer and the menu buttons, and checks both the cell tokens the host prints and the model behind
 * them: GridScript's current grid, the credit managers, the timer, saved records and leaderboards.
 * Cells and numbers are chosen at run time from the dealt grid, for instance an open cell with at
 * least two candidates, or one outside another cell's row, column and block, so the checks hold
 * for whichever grid is dealt.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameSceneTests : HostTest
{
    [Fact]
    public void SelectingACellFocusesItAndHighlightsItsNumberAndItsRowColumnAndBlock()
    {
        Play("click Easy");
        // The first starting cell in row-major order; its shown number is what '=' is compared
        // with.
        var start = AllCells().First(c => CurrentGrid.CurrentGrid[c[0], c[1]].IsStartingCell);
        string number = Numbers(start[0], start[1]);

        Play("cell " + start[0] + " " + start[1]);

        Assert.Contains("*", Cell(start[0], start[1]));
        foreach (var c in AllCells())
        {
            // Example with the selection at column 4, row 1: (4,7) shares the column and (3,0) the
            // block, so both get '+'. (0,5) gets neither, and the selected cell itself has no '+'
            // because Involved excludes it. '=' goes to each cell showing exactly the same
            // numbers, the selection included.
            Assert.Equal(Involved(start[0], start[1], c[0], c[1]), Cell(c[0], c[1]).Contains("+"));
            Assert.Equal(Numbers(c[0], c[1]) == number, Cell(c[0], c[1]).Contains("="));
        }

        var open = OpenCells().First();
        // The open cell shows '.', so once it takes the focus the starting cell keeps neither '*'
        // nor '='.
        Play("cell " + open[0] + " " + open[1]);
        Assert.DoesNotContain("*", Cell(start[0], start[1]));
        Assert.DoesNotContain("=", Cell(start[0], start[1]));
    }

    [Fact]
    public void NumbersStandBigThenAsPencilMarksAndAreTakenBackOrCleared()
    {
        Play("click Easy");
        // Two candidates give two different numbers that no starting cell of the row, column or
        // block holds, so no '!' mixes into the tokens.
        var cell = OpenCells().First(c => Candidates(c[0], c[1]).Count >= 2);
        int col = cell[0], row = cell[1];
        int a = Candidates(col, row)[0], b = Candidates(col, row)[1];

        // Enter returns the output of selecting the cell and clicking the number button; on an
        // empty cell the number stands big and its sound plays.
        Assert.Contains("sound: " + a, Enter(col, row, a));
        Assert.Equal(a.ToString(), Numbers(col, row));
        Enter(col, row, b);
        // A second, different number turns both into pencil marks, kept in entry order in
        // Possibilities.
        Assert.Equal("(" + a + b + ")", Numbers(col, row));
        Assert.Equal(new[] { a, b }, CurrentGrid.CurrentGrid[col, row].Possibilities);
        // Entering b again takes that mark back, and the single number left stands big; across
        // these steps the cell goes ".", a, (ab), a, (a), ".".
        Enter(col, row, b);
        Assert.Equal(a.ToString(), Numbers(col, row));
        Enter(col, row, a);
        // The same number entered over itself while big becomes a lone pencil mark, and one more
        // entry removes it.
        Assert.Equal("(" + a + ")", Numbers(col, row));
        Enter(col, row, a);
        Assert.Equal(".", Numbers(col, row));

        Enter(col, row, a);
        Enter(col, row, b);
        // Clear empties the cell and its Possibilities in a single click, even with two marks.
        Enter(col, row, 0);
        Assert.Equal(".", Numbers(col, row));
        Assert.Empty(CurrentGrid.CurrentGrid[col, row].Possibilities);
    }

    [Fact]
    public void ANumberHeldBigInTheRowShowsItsErrorUnlessEnteredRightAfterItself()
    {
        Play("click Easy");
        var cell = OpenCells().First(c => Candidates(c[0], c[1]).Count >= 2);
        int col = cell[0], row = cell[1];
        // The first starting cell of the same row; taken is its number, so it is not among the
        // cell's candidates, and other is a candidate that differs from it.
        var start = AllCells().First(c => c[1] == row && CurrentGrid.CurrentGrid[c[0], c[1]].IsStartingCell);
        int taken = CurrentGrid.CurrentGrid[start[0], start[1]][0];
        int other = Candidates(col, row).First(n => n != taken);

        // The inputs before taken are other and Clear, so taken does not follow itself: it lands
        // as a pencil mark, and the starting cell holding it big shows '!'.
        Enter(col, row, other);
        Enter(col, row, 0);
        Enter(col, row, taken);

        Assert.Equal("(" + taken + ")", Numbers(col, row));
        Assert.Contains("!", Cell(start[0], start[1]));

        // The same number entered right after itself pencils it: the cells holding it big are minimized.
        var second = OpenCells().First(c => c[1] == row && c[0] != col);
        // Clearing first lets other stand big in the first cell before the same number goes into
        // an open cell of that row.
        Enter(col, row, 0);
        Enter(col, row, other);
        Enter(second[0], second[1], other);
        Assert.Equal("(" + other + ")", Numbers(col, row));
        Assert.Equal("(" + other + ")", Numbers(second[0], second[1]));
        Assert.DoesNotContain("!", Cell(col, row));
    }

    [Fact]
    public void UndoAndRedoGiveBackTheEarlierCells()
    {
        Play("click Easy");
        var cell = OpenCells().First(c => Candidates(c[0], c[1]).Count >= 2);
        int col = cell[0], row = cell[1];
        int a = Candidates(col, row)[0], b = Candidates(col, row)[1];
        // Four steps: a big, b pencilling both, b taken back, Clear. expected lists the cell from
        // the last step back to before the first, so expected[0] is after Clear and expected[4] is
        // the empty start.
        Enter(col, row, a);
        Enter(col, row, b);
        Enter(col, row, b);
        Enter(col, row, 0);

        string[] expected = { ".", a.ToString(), "(" + a + b + ")", a.ToString(), "." };
        // Each Undo goes back one step, from expected[1] (Clear undone, a big) to expected[4].
        for (int i = 1; i < expected.Length; i++)
        {
            Play("click Undo");
            Assert.Equal(expected[i], Numbers(col, row));
        }
        Assert.Empty(CurrentGrid.CurrentGrid[col, row].Possibilities);
        // Redo replays the steps forward, from expected[3] down to expected[0].
        for (int i = expected.Length - 2; i >= 0; i--)
        {
            Play("click Redo");
            Assert.Equal(expected[i], Numbers(col, row));
        }
        // From the end, two Undos reach the state after the second step, whose Possibilities must
        // come back as [a, b].
        Play("click Undo", "click Undo");
        Assert.Equal(new[] { a, b }, CurrentGrid.CurrentGrid[col, row].Possibilities);
    }

    [Fact]
    public void UndoGoesBackAHundredStepsAtMost()
    {
        Play("click Easy");
        var x = OpenCells().First(cell => Candidates(cell[0], cell[1]).Count >= 2);
        // y lies outside x's row, column and block, so its entries change nothing about x.
        var y = OpenCells().First(cell => cell[0] != x[0] && cell[1] != x[1] && !Involved(x[0], x[1], cell[0], cell[1]));
        int a = Candidates(x[0], x[1])[0], b = Candidates(x[0], x[1])[1], c = Candidates(y[0], y[1])[0];
        // 100 steps in x: a, then b pencilled and taken back in turn; 100 in y: c and clear in turn.
        Play("cell " + x[0] + " " + x[1], "click Button" + a);
        // b is clicked 99 times on top of a: an odd count of b clicks leaves (ab) and an even
        // count leaves a, so x ends at (ab) after 100 steps.
        Play(Enumerable.Repeat("click Button" + b, 99).ToArray());
        Play("cell " + y[0] + " " + y[1]);
        // Even indices enter c and odd ones clear, so the 100th step in y is a Clear and y ends at
        // '.'.
        Play(Enumerable.Range(0, 100).Select(i => i % 2 == 0 ? "click Button" + c : "click ButtonClear").ToArray());

        // The first Undo reverses that Clear and shows c again.
        Play("click Undo");
        Assert.Equal(c.ToString(), Numbers(y[0], y[1]));
        // Only the last 100 steps, all in y, were kept: after the first Undo, 99 more bring y back
        // to '.', the 101st finds nothing, and x keeps (ab). Had it reached x's last step, a would
        // stand big.
        Play(Enumerable.Repeat("click Undo", 100).ToArray());
        Assert.Equal(".", Numbers(y[0], y[1]));
        Assert.Equal("(" + a + b + ")", Numbers(x[0], x[1]));
    }

    [Fact]
    public void VerifyMarksAndMinimizesWrongCellsAndFreezesRightOnes()
    {
        Play("click Easy");
        var wrongCell = OpenCells().First(c => Candidates(c[0], c[1]).Count >= 2);
        // wrong is allowed by the starting cells but differs from the solution, so nothing marks
        // it before Verify.
        int wrong = Candidates(wrongCell[0], wrongCell[1]).First(n => n != Solution(wrongCell[0], wrongCell[1]));
        // The right cell lies outside the wrong cell's row, column and block, so the wrong number
        // cannot affect it.
        var rightCell = OpenCells().First(c => c[0] != wrongCell[0] && c[1] != wrongCell[1] && !Involved(wrongCell[0], wrongCell[1], c[0], c[1]));
        Enter(wrongCell[0], wrongCell[1], wrong);
        Enter(rightCell[0], rightCell[1], Solution(rightCell[0], rightCell[1]));

        // Verify first asks in a priced pop-up; only ButtonYes pays, taking 1000 down to 950.
        Play("click Verify");
        Assert.Equal("Verification", TextOf("Title"));
        Assert.Equal("50", TextOf("Price"));
        Play("click ButtonYes");

        Assert.Equal(950, Credits);
        // After the check, the wrong number is marked '!' and turned into a pencil mark, the right
        // one is frozen, and the pop-up is gone.
        Assert.Contains("!", Cell(wrongCell[0], wrongCell[1]));
        Assert.Equal("(" + wrong + ")", Numbers(wrongCell[0], wrongCell[1]));
        Assert.Contains("#", Cell(rightCell[0], rightCell[1]));
        Assert.Null(Find("Panel Credits"));
    }

    [Fact]
    public void PossibilitiesPencilsEveryOpenCellAsOneUndoStep()
    {
        // Possibilities costs 100, taking 1000 down to 900.
        Play("click Easy", "click Possibilities", "click ButtonYes");

        Assert.Equal(900, Credits);
        foreach (var c in OpenCells())
        {
            string marks = Numbers(c[0], c[1]);
            Assert.StartsWith("(", marks);
            Assert.Contains(Solution(c[0], c[1]).ToString(), marks);
            // Each mark must also be a candidate by the starting cells; n - '0' turns the digit
            // character into its number.
            Assert.All(marks.Trim('(', ')'), n => Assert.Contains(n - '0', Candidates(c[0], c[1])));
        }
        // At least one cell gets two or more marks, such as "(37)" with four characters, so the
        // fill gives more than the solution.
        Assert.Contains(OpenCells(), c => Numbers(c[0], c[1]).Length > 3);

        // A single Undo empties every open cell, so the whole fill is one undo step.
        Play("click Undo");
        Assert.All(OpenCells(), c => Assert.Equal(".", Numbers(c[0], c[1])));
    }

    [Fact]
    public void SolutionShowsTheSelectedCellsNumberBig()
    {
        Play("click Easy");
        var cell = OpenCells().First();
        Play("cell " + cell[0] + " " + cell[1], "click Solution", "click ButtonYes");

        // Solution also costs 100 and writes the selected cell's number big, not as a mark.
        Assert.Equal(900, Credits);
        Assert.Equal(Solution(cell[0], cell[1]).ToString(), Numbers(cell[0], cell[1]));
    }

    [Fact]
    public void APowerIsRefusedWhenTheCreditsAreShort()
    {
        // 40 credits is below Verify's price of 50.
        SetCredits(40);
        Play("click Easy", "click Verify");

        Assert.False(Interactable("ButtonYes"));
        // ButtonYes is off, so its click does nothing, and only ButtonNo closes the pop-up,
        // leaving 40 credits.
        Play("click ButtonYes", "click ButtonNo");
        Assert.Equal(40, Credits);
        Assert.Null(Find("Panel Credits"));
    }

    [Fact]
    public void TheTimerRunsAndPauses()
    {
        // The host also waits 0.2 s after each click, which stays under a whole second here. The
        // clock therefore reads the waited seconds: 3, still 3 while paused, then 3 + 2.
        Play("click Easy", "wait 3");
        Assert.Equal("0:03", TextOf("Timer"));
        Play("click Pause", "wait 5");
        Assert.Equal("0:03", TextOf("Timer"));
        Play("click Resume", "wait 2");
        Assert.Equal("0:05", TextOf("Timer"));
    }

    [Fact]
    public void FinishingAGridSavesTheRecordAndRewardsCredits()
    {
        // Ten seconds pass first, so the finishing time and its record are well above zero.
        Play("click Easy", "wait 10");
        // FillSolution enters every open cell's solution and returns everything printed; the 8 s
        // wait lets the end of the game run.
        string output = FillSolution() + Play("wait 8");

        float time = ApplicationModel.Timer.GetCurrentTimeToDisplay();
        int reward = CreditManager.Instance.LastWonCredits;
        Assert.Contains("sound: victorySound", output);
        Assert.Contains("numbers done: 1 2 3 4 5 6 7 8 9", Play("show"));
        Assert.NotNull(Find("GameOverPanel"));
        // The reward is at least the easy reward and is added to the starting 1000.
        Assert.True(reward >= CreditManager.REWARD_EASY);
        Assert.Equal(1000 + reward, Credits);
        // TimeSec2 shows the last digit of the whole seconds and Credit0001 the last digit of the
        // reward: a time of 17.4 s gives 17 % 10 = 7, so "chiffres_7".
        Assert.Equal("chiffres_" + (int)time % 10, Find("TimeSec2").GetComponent<UnityEngine.UI.Image>().sprite.name);
        Assert.Equal("chiffres_" + reward % 10, Find("Credit0001").GetComponent<UnityEngine.UI.Image>().sprite.name);

        Play("click Abandon");
        // Abandon brings back the menu. The saved easy record lies between 0 and the finishing
        // time and shows formatted under "Record Easy", next to the new credit total.
        float record = SaveLoad.Instance.RecordsData.GetRecord(Mode.Normal, Difficulty.Easy);
        Assert.InRange(record, 0, time);
        Assert.Equal(UIScripts.FormatTimerString(record), TextOf("Record Easy"));
        Assert.Equal((1000 + reward).ToString(), TextOf("Credits"));
    }

    [Fact]
    public void ACorruptRecordsFileLoadsNoRecordAndTheNextRecordReplacesIt()
    {
        // Four arbitrary bytes make a records file that cannot be read back.
        File.WriteAllBytes(Path.Combine(Application.persistentDataPath, "records"), new byte[] { 1, 2, 3, 4 });
        var saveLoad = new SaveLoad();
        // A fresh SaveLoad reads the corrupt file and reports -1, meaning no record.
        Assert.Equal(-1, saveLoad.RecordsData.GetRecord(Mode.Normal, Difficulty.Easy));

        saveLoad.RecordsTrySaveNewRecords(Mode.Normal, Difficulty.Easy, 42);
        // Another SaveLoad reads 42, so the new record replaced the corrupt file on disk.
        Assert.Equal(42, new SaveLoad().RecordsData.GetRecord(Mode.Normal, Difficulty.Easy));
    }

    [Fact]
    public void TimeAttackGoesUpALevelPerGridUntilTheTimeRunsOut()
    {
        Play("click TimeAttack");
        Assert.Equal("0:59", TextOf("Timer"));
        // The numbers whose nine solution cells are all starting cells (5, for example, if every 5
        // is given) must be listed as done from the start; the newline stops a longer list from
        // passing as a prefix.
        var done = Enumerable.Range(1, 9).Where(n => AllCells().Count(c => CurrentGrid.CurrentGrid[c[0], c[1]].IsStartingCell && Solution(c[0], c[1]) == n) == 9);
        Assert.Contains("numbers done: " + string.Join(" ", done) + Environment.NewLine, Play("show"));
        FillSolution();

        Assert.Equal(1, ApplicationModel.TimeAttackLevel);
        // Finishing the grid deals another one, in which exactly its starting cells are frozen.
        Assert.All(AllCells(), c => Assert.Equal(CurrentGrid.CurrentGrid[c[0], c[1]].IsStartingCell, Cell(c[0], c[1]).Contains("#")));
        Assert.True(ApplicationModel.Timer.GetCurrentTimeToDisplay() > 60);

        // 125 s of frames run the clock out: the loss sound plays, the game ends, and the level
        // lands between 1.5 and 2, past the one grid finished.
        string output = Play("wait 125");
        Assert.Contains("sound: lossSound", output);
        Assert.NotNull(Find("GameOverPanel"));
        Assert.InRange(ApplicationModel.TimeAttackLevel, 1.5f, 2f);
        // The saved time attack record is at least the level reached.
        Assert.True(SaveLoad.Instance.RecordsData.GetRecord(Mode.TimeAttack, Difficulty.None) >= ApplicationModel.TimeAttackLevel);
    }

    [Fact]
    public void CreationCountsEachInputThatBreaksTheGridAndFreezesTheOthers()
    {
        Play("click Creation");
        var start = AllCells().First(c => CurrentGrid.CurrentGrid[c[0], c[1]].IsStartingCell);
        // An open cell in the same row as the first starting cell; entering that starting cell's
        // number there breaks the grid.
        var cell = OpenCells().First(c => c[1] == start[1]);

        Enter(cell[0], cell[1], CurrentGrid.CurrentGrid[start[0], start[1]][0]);
        Assert.Equal(1, ApplicationModel.CreationNbErrors);
        // The error is counted, and its time malus is added to the clock.
        Assert.True(ApplicationModel.Timer.GetCurrentTimeToDisplay() >= ApplicationModel.CreationErrorTimeMalus);

        // After clearing, entering a candidate keeps the count at 1 and freezes the cell at once.
        Enter(cell[0], cell[1], 0);
        Enter(cell[0], cell[1], Candidates(cell[0], cell[1]).First());
        Assert.Equal(1, ApplicationModel.CreationNbErrors);
        Assert.Contains("#", Cell(cell[0], cell[1]));
    }

    [Fact]
    public void ARankedGamePlaysOnItsOwnCreditsAndReportsItsScore()
    {
        // The one-second wait lets the ranked pop-up open after sign-in. Paying takes 200 from the
        // stored 1000, and the game runs on its own manager, whose credits equal
        // COST_RANKED_WITH_POWER.
        Play("click Ranked", "wait 1", "click WithPower Easy", "click ButtonYes");
        Assert.Equal(800, StoredCredits);
        Assert.IsType<RankedModeCreditManager>(CreditManager.Instance);
        Assert.Equal(CreditManager.COST_RANKED_WITH_POWER, Credits);

        // Verify's 50 comes out of those 200 game credits, down to 150, while the stored 800 stay
        // put.
        Play("click Verify", "click ButtonYes");
        Assert.Equal(150, Credits);
        Assert.Equal(800, StoredCredits);

        FillSolution();
        Play("wait 8");
        // The reported score is the shown time in milliseconds: 83.25 s gives 83250.
        long score = (long)(ApplicationModel.Timer.GetCurrentTimeToDisplay() * 1000);
        Assert.Contains(score, Social.Leaderboards["LEADERBOARD_ID_WITHPOWER_EASY"]);
        // A ranked win shows no reward panel.
        Assert.Null(Find("RewardPanel"));
        Assert.Contains("leaderboard LEADERBOARD_ID_WITHPOWER_EASY: ", Play("click ShowLeaderboardButton"));

        // Abandon puts back the stored credit manager, still at 800.
        Play("click Abandon");
        Assert.IsType<StoredCreditManager>(CreditManager.Instance);
        Assert.Equal(800, Credits);
    }

    [Fact]
    public void TheMenuButtonSavesTheGridAndContinueResumesIt()
    {
        Play("click Easy", "wait 5");
        var pencil = OpenCells().First(c => Candidates(c[0], c[1]).Count >= 2);
        int other = Candidates(pencil[0], pencil[1]).First(n => n != Solution(pencil[0], pencil[1]));
        // Entering the solution and then other leaves the cell with two pencil marks.
        Enter(pencil[0], pencil[1], Solution(pencil[0], pencil[1]));
        Enter(pencil[0], pencil[1], other);
        var frozen = OpenCells().First(c => c[0] != pencil[0] && c[1] != pencil[1]);
        // The frozen cell lies outside the pencil cell's row and column; Verify freezes its right
        // number.
        Enter(frozen[0], frozen[1], Solution(frozen[0], frozen[1]));
        Play("click Verify", "click ButtonYes");
        // The first open cell still empty gets its solution big, unverified.
        var big = OpenCells().First(c => Numbers(c[0], c[1]) == ".");
        Enter(big[0], big[1], Solution(big[0], big[1]));
        // Selection and error flags are stripped because they depend on what is selected, leaving
        // numbers, marks and '#'.
        Func<int[], string> shown = c => Cell(c[0], c[1]).Replace("*", "").Replace("=", "").Replace("+", "").Replace("!", "");
        var before = AllCells().Select(shown).ToList();
        float time = ApplicationModel.Timer.GetCurrentTimeToDisplay();

        Play("click Menu", "click Continue");

        Assert.Equal(before, AllCells().Select(shown).ToList());
        // AllCells runs row by row, so row * 9 + column indexes the same cell in before.
        Assert.Contains("#", before[frozen[1] * 9 + frozen[0]]);
        // The timer resumes at the saved time, give or take the frames of the trip to the menu.
        Assert.InRange(ApplicationModel.Timer.GetCurrentTimeToDisplay(), time, time + 0.5f);

        // Abandon drops the saved grid, so Continue deals a new grid and GridLoad finds nothing.
        Play("click Abandon", "click Continue");
        Assert.NotEqual(before, AllCells().Select(shown).ToList());
        Assert.False(SaveLoad.Instance.GridLoad());
    }
}
