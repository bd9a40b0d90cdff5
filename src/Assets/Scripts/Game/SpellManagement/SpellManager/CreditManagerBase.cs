/*
 * Tracks a player's credit balance and computes the credits won at the end of a game. The base
 * class does the reward arithmetic and the spend checks, while each subclass decides where the
 * balance lives and how additions are handled. Every read or write goes through TryLoadCredits and
 * SaveCredits, and both keep _creditsToDisplay in step with the stored value. Each reward
 * calculation replaces the shared RewardOrigins record, so the bonus bubbles show the breakdown of
 * the most recent reward.
 */
using System;
using System.IO;
using UnityEngine;

public abstract class CreditManagerBase
{
    // Integer used for displaying the number of credits to the user. It's incremented progressively for animation purposes.
    protected int? _creditsToDisplay = null;

    private RewardOrigins _lastWonCreditsContainer;
    public int LastWonCredits;

    public int CreditsToDisplay
    {
        get
        {
            // On a cold read, GetPlayerCredits relies on TryLoadCredits to fill _creditsToDisplay
            // before the value is taken.
            if (_creditsToDisplay.HasValue)
                return _creditsToDisplay.Value;
            GetPlayerCredits();
            return _creditsToDisplay.Value;
        }
    }

    // Used to update the bonus description bubbles next to the credit counters
    // Not kept continuously bacause otherwise we would have a lot of nulls.
    public RewardOrigins LastWonCreditsContainer
    {
        get
        {
            if (_lastWonCreditsContainer == null)
            {
                // With the default nullIfZero, all three bonuses become null, so the bubbles show
                // empty strings and the total is 0.
                _lastWonCreditsContainer = new RewardOrigins(0, 0, 0);
            }
            return _lastWonCreditsContainer;
        }
    }

    /// <summary>
    /// Fetches the player credits from the save file or the persistent storage.
    /// </summary>
    public int GetPlayerCredits()
    {
        int credits;
        TryLoadCredits(out credits);
        return credits;
    }

    public int GetTotalRewardTimeAttack()
    {
        // The reward grows by a factor of 1.5 per level and the result is truncated to an int.
        // Level 0 gives the per-level value, and level 2 gives 2.25 times it.
        int fixedPartOfReward = (int)(CreditManager.REWARD_TIME_ATTACK_PER_LEVEL * Math.Pow(1.5, ApplicationModel.TimeAttackLevel));
        if (fixedPartOfReward > CreditManager.REWARD_TIME_ATTACK_MAX) //See CreditsIconScript.SetCredits
            fixedPartOfReward = CreditManager.REWARD_TIME_ATTACK_MAX;
        // Passing false keeps zero bonuses as 0 rather than null, so they still show as "0". The
        // third bonus is null here because time attack has no time bonus.
        _lastWonCreditsContainer = new RewardOrigins(fixedPartOfReward, GetRandomReward(fixedPartOfReward), null, false);
        return _lastWonCreditsContainer.GetTotalReward();
    }

    public int GetTotalReward(int baseNbCredits, float time)
    {
        // The total is the base, plus the time bonus, plus a random bonus from 0 up to just under
        // half the base.
        _lastWonCreditsContainer = new RewardOrigins(baseNbCredits, GetTimeReward(baseNbCredits, time), GetRandomReward(baseNbCredits), false);
        return _lastWonCreditsContainer.GetTotalReward();
    }


    private static int GetTimeReward(int baseNbCredits, float time) 
    {
        float levelOfReward = 0;
        // Time is in seconds. Anything over 1200 earns nothing, anything under 300 earns the full
        // base, and between them the bonus falls linearly. For example, 750 s gives |450/900 − 1|
        // = 0.5, so a base of 40 yields 20.
        if (time > 20*60)
            levelOfReward = 0;
        else if (time < 5*60) //below five minutes = 300 seconds
            levelOfReward = 1;
        else
            levelOfReward = Math.Abs((time - 5*60) / (20*60 - 5*60) - 1);
        return (int)(levelOfReward * baseNbCredits);
    }

    /// <summary>
    /// The method tries to remove the number of credits specified in argument from storage and returns if it succeeded (if the player wasn't out of credits).
    /// </summary>
    public bool TryRemoveCredits(int nbCredits)
    {
        int credits;
        // The balance is saved only when the spend succeeds, and spending exactly the whole
        // balance is allowed and leaves 0.
        if (TryLoadCredits(out credits) && CanPayPowerCost(nbCredits, credits))
        {
            credits -= nbCredits;
            SaveCredits(credits);
            return true;
        }
        else
            return false;
    }

    // Different credit managers will give bonus in a different way.
    public abstract void AddCredits(int nbCredits);

    protected abstract bool TryLoadCredits(out int credits);
    protected abstract void SaveCredits(int credits);

    private static int GetRandomReward(int baseNbCredits)
    {
        System.Random rnd = new System.Random();
        // Next returns values from 0 up to one less than the bound, so a base of 10 gives 0 to 4.
        // A base of 0 or 1 gives a bound of 0, which returns 0.
        int reward = rnd.Next(baseNbCredits / 2);
        return reward;
    }

    protected static bool CanPayPowerCost(int nbCredits, int credits)
    {
        return credits - nbCredits >= 0;
    }

    internal bool CanPayPowerCost(int price)
    {
        int credits;
        if (!TryLoadCredits(out credits))
            return false;
        return CanPayPowerCost(price, credits);
    }
}

public class StoredCreditManager : CreditManagerBase
{
    public override void AddCredits(int nbCredits)
    {
        // The amount is recorded even if the load fails.
        LastWonCredits = nbCredits;
        int credits;
        if (TryLoadCredits(out credits))
        {
            credits += nbCredits;
            SaveCredits(credits);
        }
    }

    protected override bool TryLoadCredits(out int credits)
    {
        credits = 0;
        if (File.Exists(Application.persistentDataPath + "/credits_do_not_delete"))
        {
            byte[] data = File.ReadAllBytes(Application.persistentDataPath + "/credits_do_not_delete");
            // Older save files end with the value followed by a single end marker byte.
            credits = BitConverter.ToInt32(data, data.Length == 4 ? 0 : data.Length - 5);
            _creditsToDisplay = credits;
            return true;
        }
        else
        {
            // A missing file is treated as a new player, and 100 credits are written at once, so
            // this override returns true on both paths.
            credits = 100;
            SaveCredits(credits);
            return true;
        }
    }

    protected override void SaveCredits(int credits)
    {
        // Writes exactly 4 bytes with no end marker, so the next load takes the offset 0 branch.
        File.WriteAllBytes(Application.persistentDataPath + "/credits_do_not_delete", BitConverter.GetBytes(credits));
        _creditsToDisplay = credits;
    }
}

/// <summary>
/// Keeps the balance only in memory, seeded by the constructor, and nothing is written to disk.
/// </summary>
public class RankedModeCreditManager : CreditManagerBase
{
    public RankedModeCreditManager(int startingCredits)
    {
        _creditsToDisplay = startingCredits;
    }

    public override void AddCredits(int nbCredits)
    {
        // Won credits are not added in this mode, and the last win is reported as 0.
        LastWonCredits = 0;
    }

    protected override bool TryLoadCredits(out int credits)
    {
        if (_creditsToDisplay.HasValue)
        {
            credits = _creditsToDisplay.Value;
            return true;
        }
        credits = 0;
        return false;
    }

    protected override void SaveCredits(int credits)
    {
        _creditsToDisplay = credits;
    }
}


public class RewardOrigins 
{
    /// <summary>
    /// When nullIfZero is set, each zero bonus becomes null so that its string is empty.
    /// </summary>
    public RewardOrigins(int? bonus1, int? bonus2, int? bonus3, bool nullIfZero = true)
    {
        Bonus1 = bonus1;
        Bonus2 = bonus2;
        Bonus3 = bonus3;
        if (nullIfZero)
        {
            if (Bonus1.HasValue)
                if (Bonus1.Value == 0)
                    Bonus1 = null;
            if (Bonus2.HasValue)
                if (Bonus2.Value == 0)
                    Bonus2 = null;
            if (Bonus3.HasValue)
                if (Bonus3.Value == 0)
                    Bonus3 = null;
        }
    }
    public int? Bonus1 { get; set; }
    public string Bonus1String
    {
        get
        {
            return Bonus1 == null ? string.Empty : Bonus1.ToString();
        }
    }
    public int? Bonus2 { get; set; }
    public string Bonus2String
    {
        get
        {
            return Bonus2 == null ? string.Empty : Bonus2.ToString();
        }
    }
    public int? Bonus3 { get; set; }
    public string Bonus3String
    {
        get
        {
            return Bonus3 == null ? string.Empty : Bonus3.ToString();
        }
    }

    internal int GetTotalReward()
    {
        // A null bonus counts as 0, so nulled or missing bonuses do not change the sum.
        return (Bonus1.HasValue ? Bonus1.Value : 0) + 
            (Bonus2.HasValue ? Bonus2.Value : 0) +
            (Bonus3.HasValue ? Bonus3.Value : 0);
    }
}
