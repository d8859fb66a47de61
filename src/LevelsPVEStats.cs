/// <summary>
/// One level's PVE settings. MaxGameTime is in seconds (0 or less hides the timer); StartWaveScore
/// sets the training stars.
/// </summary>
public class LevelsPVEStats
{
    public int ItemIndex;
    public int MaxGameTime;
    public int StartEnemyCount;
    public int StartEnemyPower;
    public int StartWaveScore;
    public int StartEnemyTier;
    public int MaxWaveNum;
    public int BossWaveEvery;
}
