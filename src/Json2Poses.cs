using UnityEngine;
using LitJson;
using System.Collections.Generic;

public static class Json2Poses
{
    /// <summary>
    /// Loads a TextAsset from Resources with the name given and reads its "Poses" array into a
    /// dictionary keyed by pose name.
    /// </summary>
    public static Dictionary<string, Pose> Parse(string fileName)
    {
        
        Dictionary<string, Pose> result = new Dictionary<string, Pose>();
        
        TextAsset jsonFile = Resources.Load<TextAsset>(fileName);
        string contents = jsonFile.text;
        
        JsonData data = JsonMapper.ToObject(contents);
        JsonData posesJson = data["Poses"];


        // iterate over all poses
        for (int i = 0; i < posesJson.Count; i++)
        {
            var jsonPose = posesJson[i];
            var pose = new Pose((string)jsonPose["name"]);

            // iterate over poseList
            for(int j = 0; j < jsonPose["affectedJoints"].Count; j++ )
            {
                JsonData jsonJoint = jsonPose["affectedJoints"][j];
                pose.Add(new JointPose(
                    stringKey: (string)jsonJoint["stringKey"],
                    strength: ToFloat(jsonJoint["strength"]),
                    targetPosition: ToFloat(jsonJoint["targetPos"])));
            }
                

            // Dictionary.Add throws if two poses share a name.
            result.Add((string)jsonPose["name"], pose);
        }

        return result;
    }

    /// <summary>
    /// LitJson reads a number with a decimal point as double and a whole number such as 1 as int,
    /// and casts only to the type it read, so the value is cast by its type.
    /// </summary>
    private static float ToFloat(JsonData number)
    {
        return (float) (number.IsInt ? (int) number : (double) number);
    }
}
