namespace VelsaVel
{
    /// <summary>
    /// Marks a private constructor's first parameter, so its signature stays apart from the public
    /// overloads (e.g. RepairOrderLinks).
    /// </summary>
    public readonly struct Private
    {
    }
}
