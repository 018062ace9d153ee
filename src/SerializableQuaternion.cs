/*
 * Stores a quaternion's four components in public fields of a [Serializable] class, so it can go
 * through .NET serialization. The implicit conversions to and from UnityEngine.Quaternion copy x,
 * y, z and w unchanged.
 */
using System;
using UnityEngine;

[Serializable]
public class SerializableQuaternion
{
    public float x;
    public float y;
    public float z;
    public float w;

    //Constructor
    public SerializableQuaternion(float rX, float rY, float rZ, float rW)
    {
        x = rX;
        y = rY;
        z = rZ;
        w = rW;
    }

    //Implicit conversion of SerializableQuaternion to Quaternion
    public static implicit operator Quaternion(SerializableQuaternion rValue)
    {
        return new Quaternion(rValue.x, rValue.y, rValue.z, rValue.w);
    }

    //Implicit conversion of Quaternion to SerializableQuaternion
    public static implicit operator SerializableQuaternion(Quaternion rValue)
    {
        return new SerializableQuaternion(rValue.x, rValue.y, rValue.z, rValue.w);
    }
}
