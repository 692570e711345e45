/*
 * Enumerations for a team's side and a match's current stage.
 */
namespace SiegeCompanion.Core.Models;

public enum TeamSide
{
    Unknown,
    Attack,
    Defense
}

public enum MatchPhase
{
    Idle,
    MatchStarting,
    OperatorSelect,
    InRound,
    BetweenRounds,
    MatchEnded
}
