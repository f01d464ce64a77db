/// <summary>
/// Contract for objects that can be switched off through a single Deactivate call.
/// </summary>
interface IDeactivatable
{
    void Deactivate();
}
