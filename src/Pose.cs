/*
 * Groups the joint settings of one named pose; poseCount tracks how many joints were added through
 * Add.
 */
using System.Collections.Generic;

public class Pose
{
    public string name;
    public List<JointPose> affectedJoints;
    public int poseCount;
    public Pose(string name)
    {
        this.name = name;
        affectedJoints = new List<JointPose>();
        poseCount = 0;
    }
    public void Add(JointPose jp)
    {
        affectedJoints.Add(jp);
        poseCount++;
    }
}
