/// <summary>
/// Nests the FieldTypes enum; EmptyField is its default, zero value.
/// </summary>
public class FieldType
{
    public enum FieldTypes
    {
        EmptyField,
        Box,
        Disk,
        Coin,
        HiddenField,
        Player,
        Portal,
        Door,
        DoorTrigger
    };
};
