namespace EP
{
    /// <summary>
    /// This the type of stepping used by the debugger
    /// </summary>
    public enum enumStepType
    {
        /// <summary>
        /// StepInto is 0, so a default step type means step into.
        /// </summary>
        StepInto,
        StepOver,
        Run
    }
}
