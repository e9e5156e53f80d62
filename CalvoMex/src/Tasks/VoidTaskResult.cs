namespace CalvoMex.Tasks
{
    /// <summary>
    /// The result of a task that gives no value (TaskExtensions.AsResultTask).
    /// </summary>
    public struct VoidTaskResult
    {
        public static readonly VoidTaskResult Default = default;
    }
}
