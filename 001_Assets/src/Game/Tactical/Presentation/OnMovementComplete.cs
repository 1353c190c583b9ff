namespace Game.Tactical.Presentation
{
    /// <summary>
    /// Parameterless callback for a completed movement.
    /// </summary>
    public delegate void OnMovementComplete();
}
