/// <summary>
/// Holds the damage types; MonsterController.Hit reads MAGICAL (0) against magic resistance and
/// PHYSICAL (1) against armour.
/// </summary>
public class Monster
{
    public enum DAMAGE_TYPE
    {
        MAGICAL,
        PHYSICAL
    }
}
