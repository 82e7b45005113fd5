/*
 * Declares shared enums for commit policies, damage, difficulty, gestures, equipment slots,
 * purchase outcomes, teams and three-valued flags, plus an encounter contract that spawns into a
 * room and counts its actors.
 */
using MelviNex.GameState.Entities;

namespace MelviNex.DataEntities { 
    public enum CommitPolicyType {
	    Immediate, MissionComplete, GemPurchase, ItemPurchase, LoadWithUnsavedProfile,
	    LocalOnly, CreateCharacter, UnlockAbility, Blacksmith, Equipment, Shop, 
        SummonsCollect, HurrySummons, RecievedMessages, UseLocalProfile, RecievedMail,
    };

    public enum DamageType {
        Physical, Fire, Cold, Electrical, Poison,
    };

    public enum Difficulty {
        NORMAL, HARD,
    };

    public enum GestureType {
        None,
        Dash,
        Hold,
        Tap,
        DoubleTap,
        Ranged,

        SwipeLtoR,
        SwipeRtoL,
    };

    public interface IEncounter {
        Encounter Spawn(SpawnRoom room);
        int TotalActors();
    };

    public enum PaperDollSlot {
        Head, UpperBody, LowerBody, RightHand, LeftHand
    };

    public enum PurchaseResult {
        Success, CurrencyNotSupported, NotEnoughFunds
    }

    public enum TeamType {
        /// <summary>
        /// Each team is its own bit, so teams combine with bitwise OR; All equals 7.
        /// </summary>
        Neutral = 1 << 0, Enemy = 1 << 1, Player = 1 << 2, All = Neutral | Enemy | Player
    };

    public enum TriBool {
        /// <summary>
        /// Indifferent is -1, outside the 0 and 1 of False and True.
        /// </summary>
        Indifferent = -1, False = 0, True = 1
    };
}
