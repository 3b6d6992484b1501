namespace ModuleRegistry
{
    internal enum WorkState
    {
        /// <summary>
        /// Idle comes first, so it is the value 0 and the default.
        /// </summary>
        Idle,
        Working
    }
}
