namespace Road.Barduc;

/// <summary>
/// How the enemy plays. A depth of 0 scores single moves with the weights; a positive depth
/// searches that many turns ahead, averaging RestockSamples random draws for each restock.
/// </summary>
public struct BarducAiPersonality
{
    public int MaxLookaheadDepth = 2;
    public int RestockSamples = 1;
    public float HopeInRandom = 0f;
    public bool Precog = false;

    /// <summary>
    /// Random bonus added to each scored move.
    /// </summary>
    public float Randomness = 0f;

    /// <summary>
    /// The scoring AI restocks when no move scores above this.
    /// </summary>
    public float DiscardThreshold = 0f;

    public float MoveWeight = 1f;
    public float AttackWeight = 1f;
    public float SpawnWeight = 1f;
    public float DreamWeight = 1f;
    public float DefendWeight = 1f;
    public float AvoidEdges = 1f;
    public float KillHeraldWeight = 1f;
    public float KillPrinceWeight = 2f;
    public float ProtectPrinceWeight = 2f;

    public BarducAiPersonality() { }
}
