// The two scenes of the game, built as the Unity editor would hold them: the objects, the scripts on
// them with their public fields set, and the buttons wired to the scripts.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the menu and game scenes by code and registers them with EngineLoop. Objects are added in
/// tree order, components set, and buttons wired to script methods through lambdas. Templates sit
/// under an inactive "Prefabs" object, and popups, panels and game-over parts start inactive until
/// the scripts turn them on. The game scene's cell template is what GridScript copies 81 times, and
/// its child names are the ones Host.CellToken reads back.
/// </summary>
public static class Scenes
{
    public const int Menu = 0;
    public const int Game = 1;

    /// <summary>
    /// Must run before the first SceneManager.LoadScene, since EngineLoop finds each scene's
    /// builder by its index here: Menu is 0 and Game is 1.
    /// </summary>
    public static void Register()
    {
        EngineLoop.SceneBuilders[Menu] = BuildMenu;
        EngineLoop.SceneBuilders[Game] = BuildGame;
    }

    /// <summary>
    /// With a null parent the object stays at the root of the scene; otherwise it is attached under
    /// the parent's transform.
    /// </summary>
    private static GameObject Add(string name, GameObject parent, params Type[] components)
    {
        var gameObject = new GameObject(name, components);
        if (parent != null)
        {
            gameObject.transform.SetParent(parent.transform);
        }
        return gameObject;
    }

    /// <summary>
    /// The object gets only T as an added component, and that component is returned so its fields
    /// can be set inline.
    /// </summary>
    private static T Add<T>(string name, GameObject parent) where T : Component
    {
        return Add(name, parent, typeof(T)).GetComponent<T>();
    }

    /// <summary>
    /// Returns the same object, so a creation call can be wrapped and the result still assigned.
    /// </summary>
    private static GameObject Inactive(GameObject gameObject)
    {
        gameObject.SetActive(false);
        return gameObject;
    }

    /// <summary>
    /// Every button also carries an AudioSource and ButtonSoundOnClickScript. Host's click runs the
    /// pointer handlers on the object, and the Button's onClick then calls the given listener.
    /// </summary>
    private static Button AddButton(string name, GameObject parent, UnityAction onClick)
    {
        var button = Add(name, parent, typeof(RectTransform), typeof(Image), typeof(AudioSource), typeof(ButtonSoundOnClickScript), typeof(Button)).GetComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    private static void AddCamera()
    {
        Add("Main Camera", null, typeof(Camera), typeof(CameraSizeScript));
    }

    /// <summary>
    /// The panel starts inactive. Its yes and no buttons get empty listeners, so a click on them
    /// reaches only their own components.
    /// </summary>
    private static void AddCreditsModalPanel(GameObject canvas)
    {
        var modal = Add<CreditsModalPanel>("CreditsModal", canvas);
        var panel = Inactive(Add("Panel Credits", modal.gameObject, typeof(RectTransform), typeof(Image)));
        modal.ModalPanelObject = panel;
        modal.Title = Add<Text>("Title", panel);
        modal.Description = Add<Text>("Description", panel);
        modal.Price = Add<Text>("Price", panel);
        Add<Image>("ImageDescription", panel);
        modal.YesButton = AddButton("ButtonYes", panel, () => { });
        modal.NoButton = AddButton("ButtonNo", panel, () => { });
    }

    /// <summary>
    /// A separate root canvas holds the two game service panels, both hidden at first. Only the
    /// retry panel has a button, wired to SocialPopUpScript.Retry on that canvas.
    /// </summary>
    private static void AddSocialPopUp()
    {
        var canvas = Add("CanvasSocialPopUp", null, typeof(RectTransform), typeof(SocialPopUpScript));
        Inactive(Add("Panel GameService Waiting", canvas, typeof(RectTransform)));
        var retry = Inactive(Add("Panel GameService Retry", canvas, typeof(RectTransform)));
        AddButton("Retry", retry, canvas.GetComponent<SocialPopUpScript>().Retry);
    }

    private static void BuildMenu()
    {
        AddCamera();
        // Inactive holder for the spotlight template that SpotlightAnimationsScript receives as
        // PrefabSprite.
        var prefabs = Inactive(Add("Prefabs", null));
        var spotlight = Add<SpriteRenderer>("Spotlight", prefabs);

        var menu = Add("Menu", null, typeof(AudioSource), typeof(MenuScript), typeof(UIScripts), typeof(SpotlightAnimationsScript), typeof(FPSDisplayScript));
        var ui = menu.GetComponent<UIScripts>();
        menu.GetComponent<SpotlightAnimationsScript>().PrefabSprite = spotlight.gameObject;

        var canvas = Add("Canvas", null, typeof(RectTransform));
        var title = Add("Logo", canvas, typeof(Image), typeof(ChangeColorScript));
        title.GetComponent<ChangeColorScript>().ImageToAnimate = title.GetComponent<Image>();
        Add("Credits", canvas, typeof(Text), typeof(CreditScript));
        AddRecord(canvas, "Record Easy", Mode.Normal, Difficulty.Easy);
        AddRecord(canvas, "Record Medium", Mode.Normal, Difficulty.Medium);
        AddRecord(canvas, "Record Hard", Mode.Normal, Difficulty.Hard);
        AddRecord(canvas, "Record Devil", Mode.Normal, Difficulty.Devil);
        AddRecord(canvas, "Record TimeAttack", Mode.TimeAttack, Difficulty.None);
        AddRecord(canvas, "Record Creation", Mode.Creation, Difficulty.None);

        // Each button passes its index to LoadNewSudoku: Continue 0, Easy 1, Medium 2, Hard 3,
        // Devil 4, TimeAttack 5, Creation 6.
        string[] gameButtons = { "Continue", "Easy", "Medium", "Hard", "Devil", "TimeAttack", "Creation" };
        for (int i = 0; i < gameButtons.Length; i++)
        {
            // The copy is needed because a C# for loop shares one variable across iterations;
            // without it every lambda would read the final value 7.
            int difficulty = i;
            AddButton(gameButtons[i], canvas, () => ui.LoadNewSudoku(difficulty));
        }

        var rankedPopUp = Inactive(Add("RankedPopUp", canvas, typeof(RectTransform)));
        // Only indexes 1 to 4 (Easy to Devil) get ranked buttons. NoPower adds 10 and WithPower
        // adds 20, so "WithPower Hard" calls LoadNewSudoku(23).
        for (int i = 1; i <= 4; i++)
        {
            int difficulty = i;
            AddButton("NoPower " + gameButtons[i], rankedPopUp, () => ui.LoadNewSudoku(10 + difficulty));
            AddButton("WithPower " + gameButtons[i], rankedPopUp, () => ui.LoadNewSudoku(20 + difficulty));
        }
        // The popup is hidden first, then the closing animation runs.
        AddButton("Close Ranked", rankedPopUp, () => { rankedPopUp.SetActive(false); ui.ClosePopUpAnimation(); });
        AddButton("Ranked", canvas, () => ui.OpenRankedPopUp(rankedPopUp));
        AddButton("Leaderboards", canvas, ui.ShowLeaderboard);

        var tipsPopUp = Inactive(Add("TipsPopUp", canvas, typeof(RectTransform)));
        var tips = tipsPopUp.AddComponent<TipsPopUp>();
        tips.TipTitle = Add<Text>("TipTitle", tipsPopUp);
        tips.TipNumber = Add<Text>("TipNumber", tipsPopUp);
        tips.Description = Add<Text>("TipDescription", tipsPopUp);
        Add<Image>("ImageDescription", tipsPopUp);
        AddButton("Previous", tipsPopUp, tips.PreviousTip);
        AddButton("Next", tipsPopUp, tips.NextTip);
        AddButton("Close Tips", tipsPopUp, () => { tipsPopUp.SetActive(false); ui.ClosePopUpAnimation(); });
        AddButton("Tips", canvas, () => ui.OpenPopUpWithAnimation(tipsPopUp));

        var sound = Add("Sound", canvas, typeof(Toggle), typeof(SoundsSettingsScript));
        // The toggle's value changes go straight to the sound settings script.
        sound.GetComponent<Toggle>().onValueChanged.AddListener(sound.GetComponent<SoundsSettingsScript>().Toggle_Changed);

        AddCreditsModalPanel(canvas);
        AddSocialPopUp();
    }

    /// <summary>
    /// The Text sits on the same object as the RecordsTextScript that fills it. TimeAttack and
    /// Creation records pass Difficulty.None.
    /// </summary>
    private static void AddRecord(GameObject canvas, string name, Mode mode, Difficulty difficulty)
    {
        var record = Add<RecordsTextScript>(name, canvas);
        record.TextObject = record.gameObject.AddComponent<Text>();
        record.Mode = mode;
        record.Difficulty = difficulty;
    }

    private static void BuildGame()
    {
        AddCamera();
        var prefabs = Inactive(Add("Prefabs", null));
        // GridScript shares this object with the AudioSource it plays its victory and loss sounds
        // on.
        var game = Add("Game", null, typeof(AudioSource), typeof(UIScripts), typeof(GridScript));
        var ui = game.GetComponent<UIScripts>();
        var grid = game.GetComponent<GridScript>();
        grid.AudioSource = game.GetComponent<AudioSource>();
        grid.CellPrefab = BuildCellPrefab(prefabs);

        var canvas = Add("Canvas", null, typeof(RectTransform));
        // i from 0 to 8 makes Button1 to Button9 and i = 9 makes ButtonClear, all with
        // ButtonCommand = i. NumberScript turns command 4 into number 5 and Clear into 0. These
        // are not Button components; clicks reach them through NumberScript's pointer handler.
        for (int i = 0; i < 10; i++)
        {
            var number = Add("Button" + (i < 9 ? (i + 1).ToString() : "Clear"), canvas, typeof(Image), typeof(AudioSource), typeof(NumberScript)).GetComponent<NumberScript>();
            number.ButtonCommand = (ButtonCommands)i;
            number.AudioSource = number.GetComponent<AudioSource>();
        }
        // PowerCommand follows this order: Verify 0, Possibilities 1, Solution 2, Undo 3, Redo 4.
        string[] powers = { "Verify", "Possibilities", "Solution", "Undo", "Redo" };
        for (int i = 0; i < powers.Length; i++)
        {
            var power = Add(powers[i], canvas, typeof(Image), typeof(AudioSource), typeof(PowerScript)).GetComponent<PowerScript>();
            power.PowerCommand = (PowerCommands)i;
            power.AudioSource = power.GetComponent<AudioSource>();
        }
        Add("Timer", canvas, typeof(Text), typeof(TimeCounterScript));
        Add("Credits", canvas, typeof(Text), typeof(CreditScript));
        AddButton("Menu", canvas, () => ui.ReturnMenu(0));
        AddButton("Abandon", canvas, () => ui.ReturnMenu(1));
        AddButton("Pause", canvas, () => ui.SetTimerActive(false));
        AddButton("Resume", canvas, () => ui.SetTimerActive(true));

        // Hidden until GridScript.ShowGameOver activates it.
        var gameOverPanel = Inactive(Add("GameOverPanel", canvas, typeof(RectTransform)));
        grid.GameOverPanel = gameOverPanel;
        var gameOver = gameOverPanel.AddComponent<GameOverAnimationsScript>();
        gameOver.TimePanel = Inactive(Add("TimePanel", gameOverPanel, typeof(RectTransform)));
        gameOver.TimeMin0 = Add<Image>("TimeMin0", gameOver.TimePanel);
        gameOver.TimeMin1 = Add<Image>("TimeMin1", gameOver.TimePanel);
        gameOver.TimeMin2 = Add<Image>("TimeMin2", gameOver.TimePanel);
        gameOver.TimeLimit1 = Add<Image>("TimeLimit1", gameOver.TimePanel);
        gameOver.TimeSec1 = Add<Image>("TimeSec1", gameOver.TimePanel);
        gameOver.TimeSec2 = Add<Image>("TimeSec2", gameOver.TimePanel);
        gameOver.TimeMalusText = Add<Text>("TimeMalusText", gameOver.TimePanel);
        // The malus text starts hidden even inside the already hidden time panel.
        Inactive(gameOver.TimeMalusText.gameObject);
        gameOver.RewardPanel = Inactive(Add("RewardPanel", gameOverPanel, typeof(RectTransform)));
        gameOver.Credit1000 = Add<Image>("Credit1000", gameOver.RewardPanel);
        gameOver.Credit0100 = Add<Image>("Credit0100", gameOver.RewardPanel);
        gameOver.Credit0010 = Add<Image>("Credit0010", gameOver.RewardPanel);
        gameOver.Credit0001 = Add<Image>("Credit0001", gameOver.RewardPanel);
        gameOver.CreditBonus1Text = Add<Text>("CreditBonus1Text", gameOver.RewardPanel);
        gameOver.CreditBonus2Text = Add<Text>("CreditBonus2Text", gameOver.RewardPanel);
        gameOver.CreditBonus3Text = Add<Text>("CreditBonus3Text", gameOver.RewardPanel);
        // The true argument is required because RewardPanel is already inactive and would
        // otherwise yield no children. Every Image and Text under it is then hidden one by one.
        foreach (var graphic in gameOver.RewardPanel.GetComponentsInChildren<Graphic>(true))
        {
            Inactive(graphic.gameObject);
        }
        gameOver.ShowLeaderboardButton = Inactive(AddButton("ShowLeaderboardButton", gameOverPanel, ui.ShowLeaderboardUISpecificIfPossible).gameObject);

        AddCreditsModalPanel(canvas);
        AddSocialPopUp();
    }

    /// <summary>
    /// The template is built under the inactive Prefabs holder. Its child names are the ones
    /// Host.CellToken matches: Number1 to Number9 and the selection, frozen, error and involved
    /// sprites.
    /// </summary>
    private static GameObject BuildCellPrefab(GameObject prefabs)
    {
        var cell = Add("Cell", prefabs, typeof(AudioSource), typeof(CellScript));
        var selection = Add("SelectionSprite", cell, typeof(SpriteRenderer), typeof(Animation));
        Add("SelectionSpriteSquare", selection, typeof(SpriteRenderer));
        Add("FrozenSprite", cell, typeof(SpriteRenderer));
        Add("SelectionSameNumberSprite", cell, typeof(SpriteRenderer), typeof(Animation));
        Add("ErrorSprite", cell, typeof(SpriteRenderer), typeof(Animation));
        Add("SelectionInvolvedSprite", cell, typeof(SpriteRenderer), typeof(Animation));
        for (int i = 1; i <= 9; i++)
        {
            Add("Number" + i, cell, typeof(SpriteRenderer), typeof(Animation));
        }
        // Includes SelectionSpriteSquare and inactive children, so a fresh copy shows nothing and
        // prints as "." with no markers.
        foreach (var renderer in cell.GetComponentsInChildren<SpriteRenderer>(true))
        {
            renderer.enabled = false;
        }
        return cell;
    }
}
