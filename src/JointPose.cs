/// <summary>
/// Holds one joint's setting within a pose: the joint's key, a strength, and a target position that
/// defaults to zero.
/// </summary>
public class JointPose
{
    public string stringKey;
    public float targetPosition;
    public float strength;

    public JointPose(string stringKey,float strength,float targetPosition = 0)
    {
        this.stringKey = stringKey;
        this.strength = strength;
        this.targetPosition = targetPosition;
    }
}
