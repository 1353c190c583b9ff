namespace Game.Tactical.Presentation
{
    /// <summary>
    /// Step callback that takes a flag for whether the step was a run.
    /// </summary>
    public delegate void OnStepEvent(bool isRun);
}
