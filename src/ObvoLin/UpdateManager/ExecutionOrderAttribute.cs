using System;

/// <summary>
/// Where a component runs in SceneUpdateManager's lists: lower orders first. Components without it
/// have order 0.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
public class ExecutionOrderAttribute : Attribute
{
    public int order { get; private set; }

    public ExecutionOrderAttribute(int order)
    {
        this.order = order;
    }
}
