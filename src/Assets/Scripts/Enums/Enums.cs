/// <summary>
/// Shared enumerations for difficulty, game and ranking modes, button and power commands, note
/// writing, number display states and grid edit actions; Difficulty has explicit values, with None
/// as 0 and the others counting up from 1.
/// </summary>
public enum Difficulty
{
    None = 0,
    Easy = 1,
    Medium = 2,
    Hard = 3,
    Devil = 4
}

public enum ButtonCommands
{
    Number1,
    Number2,
    Number3,
    Number4,
    Number5,
    Number6,
    Number7,
    Number8,
    Number9,
    Clear,
}

public enum Mode
{
    Normal,
    TimeAttack,
    Creation
}

public enum RankedMode
{
    None,
    NoPower,
    WithPower
}

public enum PowerCommands
{
    Power1,
    Power2,
    Power3,
    Power4,
    Power5
}

public enum WriteNumberMode
{
    Normal,
    NeverSwitchToMaximize,
    Replace
}

public enum NumberState
{
    Idle,
    Show,
    Hide,
    Black,
    UnBlack
}

public enum GridAction
{
    AddMaxi,
    AddMini,
    Remove,
    ReplaceMaxi,
    ReplaceMini,
    Clear
}
