using System;

/// <summary>
/// One wheel's state in one replay sample.
/// </summary>
[Serializable]
public class WheelValue
{
    public float compression;
    public float angularVelocity;
    public float steering;
    public float dynamicCamber;
    public float slipVelo;
    public float slipVeloSmoke;
    public SerializableVector3 wheelVelo;
    public int materialIndex;
    public float squeal;
}
