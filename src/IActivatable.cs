/// <summary>
/// Contract for objects that can be switched on through a single Activate call.
/// </summary>
interface IActivatable
{
    void Activate();
}
