using System;
using UnityEngine;

/// <summary>
/// Plain float copy of Vector3 that the serializer can store. The implicit operators let it be used
/// wherever a Vector3 is expected.
/// </summary>
[Serializable]
public class SerializableVector3
{
    public float x;
    public float y;
    public float z;

    //Constructor
    public SerializableVector3(float rX, float rY, float rZ)
    {
        x = rX;
        y = rY;
        z = rZ;
    }

    //Implicit conversion of SerializableVector3 to Vector3
    public static implicit operator Vector3(SerializableVector3 rValue)
    {
        return new Vector3(rValue.x, rValue.y, rValue.z);
    }

    //Implicit conversion of Vector3 to SerializableVector3
    public static implicit operator SerializableVector3(Vector3 rValue)
    {
        return new SerializableVector3(rValue.x, rValue.y, rValue.z);
    }
}
