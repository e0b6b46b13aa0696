/// <summary>
/// The election state of the current candidate.
/// </summary>
public enum CandidateState
{
    ElectionNotStarted,
    GettingReady,
    Active,
    Elected
}
