public enum Faction
{
    REBEL,
    IMPERIAL
}
