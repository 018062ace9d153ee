using System;

/// <summary>
/// The car's engine and body state in one replay sample.
/// </summary>
[Serializable]
public class CarValue
{
    public float rpm;
    public float throttle;
    public float currentTurboPressure;
    public float blowOff;
    public int gear;
    public float brake;
    public SerializableVector3 velocity;
    public SerializableVector3 angularVelocity;
}
