namespace Enterprise.AppServer
{
    /// <summary>
    /// The result type of a task that carries no value (FromQuery's binding completes one).
    /// </summary>
    internal struct AsyncVoid
    {
    }
}
