/// <summary>
/// Trophies. The value indexes SaveGameProfile.AchievementUnlocks and AchievementUnlocksData, and
/// Trophy objects store it, so the order must not change; new entries go before NonSpecified.
/// </summary>
public enum Achievement
{
    ThievesBeaten,
    RocksDestroyed,
    NomadsPayed,
    WorkerOrPriestAccumulated,
    CamelOrElephantUpgrades,
    DealsWithPort,
    CrocodileScared,
    BankWithdrawal,
    BuildingsBuilt,
    TreasuresOpened,
    GoldAccumulated,
    JoyAccumulated,
    Chapter1,
    Chapter2,
    Chapter3,
    Chapter4,
    ChapterGold1,
    ChapterGold2,
    ChapterGold3,
    ChapterGold4,
    NonSpecified,
}
