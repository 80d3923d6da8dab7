/// <summary>
/// Plain message classes sent through the MessageRouter. Each carries only the data its receivers
/// need: a level, a cannon or supporter to upgrade, a gold amount, star counts or a zoom factor.
/// </summary>
public class BackTutorialMessage
{
}

public class LoadLevelMessage
{
    public int Level { get; set; }
}

public class UnlockAndUpgradeCanonMessage
{
    public CanonData CanonData { get; set; }
}

public class UnlockAndUpgradeSupporterMessage
{
    public SupporterData SupporterData { get; set; }
}

public class UpdateCategoryDetailMessage
{
    public MonsterData MonsterData { get; set; }
}

public class UpdateMoneyMessage
{
    public int Gold { get; set; }
}

public class UpdateMoreGameMessage
{
}

public class UpdateStarMessage
{
    public int TotalStar { get; set; }

    public int Star { get; set; }
}

public class UpgradeTutorialMessage
{
}

public class ZoomMapMessage
{
    public float ZoomSize { get; set; }
}
