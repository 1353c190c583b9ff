/// <summary>
/// Marker interface with no members; types opt in by implementing it.
/// </summary>
public interface IWarmed
{
}
