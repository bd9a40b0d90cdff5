/*
 * Keeps a single CreditManagerBase, created as a StoredCreditManager on first access and
 * replaceable through ChangeInstance, together with fixed credit costs and rewards.
 */
using UnityEngine;

public static class CreditManager
{
    static CreditManagerBase _instance = null;
    public static CreditManagerBase Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new StoredCreditManager();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Passing null makes the next Instance access create a new StoredCreditManager.
    /// </summary>
    public static void ChangeInstance(CreditManagerBase newInstance)
    {
        _instance = newInstance;
    }

    public const int COST_TIME_ATTACK = 200;

    public const int COST_CREATION = 200;
    public const int COST_POWER_1 = 50;
    public const int COST_POWER_2 = 100;
    public const int COST_POWER_3 = 100;
    public const int COST_RANKED_NO_POWER = 100;
    public const int COST_RANKED_WITH_POWER = 200;


    public const int REWARD_EASY = 25;
    public const int REWARD_MEDIUM = 35;
    public const int REWARD_HARD = 45;
    public const int REWARD_DEVIL = 60;

    public const int REWARD_TIME_ATTACK_PER_LEVEL = 4;
    public const int REWARD_TIME_ATTACK_MAX = 9999;

    public const int REWARD_CREATION = 50;
}
