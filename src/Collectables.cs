/// <summary>
/// Kinds of collectable; Energy is the only member, with value 0.
/// </summary>
public enum Collectables
{
    Energy,
}
