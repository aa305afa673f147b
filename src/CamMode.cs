/// <summary>
/// Camera modes: free (moved by GoTo), following a target, turning around a target.
/// </summary>
public enum CamMode
{
    Basic,
    FollowTarget,
    RotateAround
}
