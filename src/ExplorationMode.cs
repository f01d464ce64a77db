/// <summary>
/// Ways exploration is presented: TopDown has value 0 and Platformer has value 1.
/// </summary>
public enum ExplorationMode
{
    TopDown,
    Platformer
}
