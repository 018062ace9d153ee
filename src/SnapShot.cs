/*
 * Holds one recorded replay and converts it to and from a fixed binary layout: body positions and
 * rotations, one value list per wheel, car values, then playback settings. WriteToStream and
 * ReadFromStream must stay in step. Each list is written as an Int32 count followed by its
 * elements, field by field, in the order positions, rotations, wheels, car values, then the four
 * scalar fields. Serialize and Deserialize wrap that layout in a MemoryStream and a Base64 string.
 * Reading depends on ReplayManager.isNewVersion to decide whether each wheel value carries a
 * squeal float.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SnapShot
{
    /// <summary>
    /// One list per wheel, and the array length is the wheel count written to the stream. It has no
    /// initializer, so it must be assigned before WriteToStream reads its Length.
    /// </summary>
    public List<WheelValue>[] wheelValues;
    public List<SerializableVector3> bodyPositions = new List<SerializableVector3>();
    public List<SerializableQuaternion> bodyRotations = new List<SerializableQuaternion>();
    public List<CarValue> carValues = new List<CarValue>();

    public int snapShotsCount;
    public float playbackTime;
    public float startPlaybackShift;

    public int replayIndexC = -1;

    public static void WriteToStream(SnapShot snapShot, Stream where)
    {
        // The writer is never disposed, so the caller's stream stays open and positioned just
        // after the written data.
        BinaryWriter bw = new BinaryWriter(where);

        //Write body positions
        bw.Write(snapShot.bodyPositions.Count); //The number of Vector3 for the positions of the body
        // Each position takes 12 bytes (three floats). Example: two positions make this section 4
        // + 2 * 12 = 28 bytes.
        foreach (SerializableVector3 position in snapShot.bodyPositions)
        {
            bw.Write(position.x);
            bw.Write(position.y);
            bw.Write(position.z);
        }

        //Write body rotations
        bw.Write(snapShot.bodyRotations.Count); //The number of Quaternion for the rotations of the body
        // Each rotation takes 16 bytes (four floats), in x, y, z, w order.
        foreach (SerializableQuaternion rotation in snapShot.bodyRotations)
        {
            bw.Write(rotation.x);
            bw.Write(rotation.y);
            bw.Write(rotation.z);
            bw.Write(rotation.w);
        }

        //Write wheels values
        bw.Write(snapShot.wheelValues.Length); //The number of wheels
        // Every wheel gets its own count before its values, so wheels may hold different numbers
        // of entries.
        for (int indexOfWheel = 0; indexOfWheel < snapShot.wheelValues.Length; indexOfWheel++)
        {
            List<WheelValue> wheelValue = snapShot.wheelValues[indexOfWheel];
            bw.Write(wheelValue.Count); //The number of WheelValues for the current wheel

            // The field order here must match the reads in ReadFromStream exactly.
            foreach (WheelValue value in wheelValue)
            {
                bw.Write(value.compression);
                bw.Write(value.angularVelocity);
                bw.Write(value.steering);
                bw.Write(value.dynamicCamber);
                bw.Write(value.slipVelo);
                bw.Write(value.slipVeloSmoke);
                bw.Write(value.wheelVelo.x);
                bw.Write(value.wheelVelo.y);
                bw.Write(value.wheelVelo.z);
                bw.Write(value.materialIndex);
                // squeal is always written, but ReadFromStream reads it back only when
                // ReplayManager.isNewVersion is set. Data written here stays in step with the
                // reader only while that flag is on.
                bw.Write(value.squeal);
            }
        }
        //Write car values
        bw.Write(snapShot.carValues.Count); //The number of carValue for the current car
        // Velocity and angular velocity are each written as three floats after the six scalar
        // fields.
        foreach (CarValue carValue in snapShot.carValues)
        {
            bw.Write(carValue.rpm);
            bw.Write(carValue.throttle);
            bw.Write(carValue.currentTurboPressure);
            bw.Write(carValue.blowOff);
            bw.Write(carValue.gear);
            bw.Write(carValue.brake);
            bw.Write(carValue.velocity.x);
            bw.Write(carValue.velocity.y);
            bw.Write(carValue.velocity.z);
            bw.Write(carValue.angularVelocity.x);
            bw.Write(carValue.angularVelocity.y);
            bw.Write(carValue.angularVelocity.z);
        }

        //Write snapShotsCount
        bw.Write(snapShot.snapShotsCount);
        //Write playbackTime
        bw.Write(snapShot.playbackTime);
        //Write startPlaybackShift
        bw.Write(snapShot.startPlaybackShift);
        // replayIndexC is the last value in the layout.
        bw.Write(snapShot.replayIndexC);
    }

    public static SnapShot ReadFromStream(Stream from)
    {
        // Reads in exactly the order WriteToStream writes. A stream that ends early makes
        // BinaryReader throw EndOfStreamException.
        BinaryReader br = new BinaryReader(from);
        SnapShot snapShot = new SnapShot();

        //Read body positions
        int numberOfBodyPositions = br.ReadInt32();

        snapShot.bodyPositions = new List<SerializableVector3>();

        for (int i = 0; i < numberOfBodyPositions; i++)
        {
            // C# evaluates arguments left to right, so the three reads fill x, y and z in stream
            // order.
            SerializableVector3 position = new SerializableVector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
            snapShot.bodyPositions.Add(position);
        }

        //Read body rotations
        int numberOfBodyRotations = br.ReadInt32();

        snapShot.bodyRotations = new List<SerializableQuaternion>();

        for (int i = 0; i < numberOfBodyRotations; i++)
        {
            // The four reads fill x, y, z and w in the order they were written.
            SerializableQuaternion rotation = new SerializableQuaternion(br.ReadSingle(), br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
            snapShot.bodyRotations.Add(rotation);
        }

        //Read wheels
        int numberOfWheels = br.ReadInt32();
        // A negative wheel count throws OverflowException when the array is allocated. A negative
        // count for the list loops simply adds nothing.
        snapShot.wheelValues = new List<WheelValue>[numberOfWheels];
        for (int i = 0; i < snapShot.wheelValues.Length; i++)
        {
            int numberOfWheelValues = br.ReadInt32();

            snapShot.wheelValues[i] = new List<WheelValue>();

            for (int k = 0; k < numberOfWheelValues; k++)
            {
                WheelValue wheelValue = new WheelValue();
                wheelValue.compression = br.ReadSingle();
                wheelValue.angularVelocity = br.ReadSingle();
                wheelValue.steering = br.ReadSingle();
                wheelValue.dynamicCamber = br.ReadSingle();
                wheelValue.slipVelo = br.ReadSingle();
                wheelValue.slipVeloSmoke = br.ReadSingle();
                wheelValue.wheelVelo = new SerializableVector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
                wheelValue.materialIndex = br.ReadInt32();

                // Older data has no squeal float per wheel value. When the flag is off, squeal
                // keeps WheelValue's default.
                if (ReplayManager.isNewVersion)
                    wheelValue.squeal = br.ReadSingle();

                snapShot.wheelValues[i].Add(wheelValue);
            }
        }

        //Read car values
        int numberOfCarValues = br.ReadInt32();
        snapShot.carValues = new List<CarValue>();

        for (int i = 0; i < numberOfCarValues; i++)
        {
            CarValue value = new CarValue();
            value.rpm = br.ReadSingle();
            value.throttle = br.ReadSingle();
            value.currentTurboPressure = br.ReadSingle();
            value.blowOff = br.ReadSingle();
            value.gear = br.ReadInt32();
            value.brake = br.ReadSingle();
            value.velocity = new SerializableVector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
            value.angularVelocity = new SerializableVector3(br.ReadSingle(), br.ReadSingle(), br.ReadSingle());
            snapShot.carValues.Add(value);
        }

        //Read snapShotsCount
        snapShot.snapShotsCount = br.ReadInt32();
        //Read playbackTime
        snapShot.playbackTime = br.ReadSingle();
        //Read startPlaybackShift
        snapShot.startPlaybackShift = br.ReadSingle();
        //Read replayIndexC
        snapShot.replayIndexC = br.ReadInt32();

        return snapShot;
    }

    public static string Serialize(SnapShot snapShot)
    {
        // The whole snapshot is buffered in memory before encoding. Base64 then grows it by about
        // a third, since every 3 bytes become 4 characters.
        MemoryStream ms = new MemoryStream();
        WriteToStream(snapShot, ms);
        Debug.Log("snapShot successfully serialized");

        return Convert.ToBase64String(ms.ToArray());
    }

    public static SnapShot Deserialize(string serializedData)
    {
        // Convert.FromBase64String throws FormatException on text that is not valid Base64.
        MemoryStream ms = new MemoryStream(Convert.FromBase64String(serializedData));
        SnapShot loadedSnapShot = ReadFromStream(ms);
        Debug.Log("snapShot successfully deserialized");

        return loadedSnapShot;
    }
}
