/// <summary>
/// How a UI animation moves between its start and its target.
/// </summary>
public enum InterpolationType
{
    Lerp
}
