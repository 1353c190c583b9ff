/// <summary>
/// Declares three named actions: ignore, reuse and create.
/// </summary>
public enum EmptyActionType
{
    ignore,
    reuse,
    create
}
