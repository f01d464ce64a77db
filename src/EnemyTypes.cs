/// <summary>
/// Kinds of enemy; Bear is the only member, with value 0.
/// </summary>
public enum EnemyTypes
{
    Bear,
}
