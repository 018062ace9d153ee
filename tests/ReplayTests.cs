/*
 * Checks that replay snapshots survive a round trip through their Base64 text form, that replays
 * in the older layout without squeal still read while ReplayManager.isNewVersion is off, that bad
 * or short input fails, and that replay triggers move the active replay camera. Drive builds a
 * known snapshot, and Fields turns any snapshot into the bytes WriteToStream gives, so whole
 * snapshots can be compared as one string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class ReplayTests : EngineTest
{
    /// <summary>
    /// Builds a snapshot whose values come from the sample index, so each read-back value can be
    /// checked against a known formula, such as rpm being 1000 times the index.
    /// </summary>
    static SnapShot Drive(int samples)
    {
        SnapShot shot = new SnapShot();
        // The loop below fills wheels 0 and 1, so exactly two lists are allocated here.
        shot.wheelValues = new List<WheelValue>[] { new List<WheelValue>(), new List<WheelValue>() };
        for (int i = 0; i < samples; i++)
        {
            shot.bodyPositions.Add(new Vector3(i, 0.5f, i * 2));
            shot.bodyRotations.Add(Quaternion.Euler(0, i * 10, 0));
            for (int w = 0; w < 2; w++)
            {
                WheelValue wheel = new WheelValue();
                wheel.compression = i + w;
                wheel.steering = -w;
                wheel.slipVeloSmoke = 0.5f * i;
                wheel.wheelVelo = new Vector3(w, i, 1);
                wheel.materialIndex = w + 2;
                wheel.squeal = 0.25f * i;
                shot.wheelValues[w].Add(wheel);
            }
            CarValue car = new CarValue();
            car.rpm = 1000 * i;
            car.gear = i % 4;
            car.blowOff = 0.1f;
            car.velocity = new Vector3(0, 0, 10 * i);
            car.angularVelocity = new Vector3(0, i, 0);
            shot.carValues.Add(car);
        }
        // Kept equal to the number of samples added, so the count matches the filled lists.
        shot.snapShotsCount = samples;
        shot.playbackTime = 12.5f;
        shot.startPlaybackShift = 0.75f;
        shot.replayIndexC = 3;
        return shot;
    }

    // Every field, as the bytes WriteToStream gives.
    static string Fields(SnapShot shot)
    {
        MemoryStream ms = new MemoryStream();
        SnapShot.WriteToStream(shot, ms);
        return Convert.ToBase64String(ms.ToArray());
    }

    [Fact]
    public void ASnapshotReadsBackFieldForField()
    {
        SnapShot shot = Drive(5);
        SnapShot loaded = SnapShot.Deserialize(SnapShot.Serialize(shot));
        // Comparing the written bytes of both snapshots checks every field at once, and the
        // asserts below then spot-check a few values.
        Assert.Equal(Fields(shot), Fields(loaded));
        // For wheel 1 at sample 4, squeal is 0.25 × 4 = 1, materialIndex is 1 + 2 = 3, and
        // velocity.z is 10 × 4 = 40.
        Assert.Equal(0.25f * 4, loaded.wheelValues[1][4].squeal);
        Assert.Equal(3, loaded.wheelValues[1][4].materialIndex);
        Assert.Equal(40f, loaded.carValues[4].velocity.z);
        Assert.Equal(3, loaded.replayIndexC);
    }

    [Fact]
    public void AnOldReplayWithoutSquealReadsWithTheFlagOff()
    {
        byte[] data = Convert.FromBase64String(SnapShot.Serialize(Drive(1)));
        // A position, a rotation, the wheel count, the first wheel's count and its 40 bytes of values.
        int squealAt = 4 + 12 + 4 + 16 + 4 + 4 + 40;
        List<byte> old = new List<byte>(data);
        old.RemoveRange(squealAt, 4);
        // After the first cut, the second wheel's squeal sits past its own count and 40 bytes, at
        // 84 + 44 = 128.
        old.RemoveRange(squealAt + 4 + 40, 4);
        string oldReplay = Convert.ToBase64String(old.ToArray());
        try
        {
            // The flag is static, so it is always set back to true in finally and cannot leak into
            // other tests.
            ReplayManager.isNewVersion = false;
            SnapShot loaded = SnapShot.Deserialize(oldReplay);
            // No squeal is read in the old layout, so it stays 0. The later materialIndex and
            // startPlaybackShift still match, which shows that the fields after the cuts stayed
            // aligned.
            Assert.Equal(0f, loaded.wheelValues[0][0].squeal);
            Assert.Equal(3, loaded.wheelValues[1][0].materialIndex);
            Assert.Equal(0.75f, loaded.startPlaybackShift);
        }
        finally
        {
            ReplayManager.isNewVersion = true;
        }
        // With the flag back on, the reader expects the 8 removed bytes and runs past the end of
        // the data.
        Assert.Throws<EndOfStreamException>(() => SnapShot.Deserialize(oldReplay));
    }

    [Fact]
    public void TextThatIsNotBase64OrShorterThanItsCountsFails()
    {
        // The text is not valid Base64, so decoding fails before any field is read.
        Assert.Throws<FormatException>(() => SnapShot.Deserialize("not a replay!"));
        string whole = SnapShot.Serialize(Drive(3));
        byte[] data = Convert.FromBase64String(whole);
        // Dropping the last 5 bytes leaves counts that promise more data than remains.
        Array.Resize(ref data, data.Length - 5);
        Assert.Throws<EndOfStreamException>(() => SnapShot.Deserialize(Convert.ToBase64String(data)));
    }

    [Fact]
    public void ACarInATriggerMovesTheReplayCameraToItsViewpoint()
    {
        ReplayCam camera = null;
        GameObject trigger = null, lone = null;
        ReplayCam viewpoint = null;
        Engine.LoadScene(delegate
        {
            ReplayCamManager manager = Make("Replay").AddComponent<ReplayCamManager>();
            camera = manager.activeCamera = Make("ReplayCamera").AddComponent<ReplayCam>();
            GameObject triggers = Make("Triggers", manager.transform);
            trigger = Make("Trigger", triggers.transform);
            trigger.AddComponent<ReplayTrigger>();
            viewpoint = Make("View", trigger.transform).AddComponent<ReplayCam>();
            viewpoint.transform.position = new Vector3(5, 3, -2);
            viewpoint.transform.rotation = Quaternion.Euler(10, 90, 0);
            // The lone trigger sits under "Other" rather than under the manager's Triggers object,
            // and its message is expected to leave the camera untouched.
            lone = Make("Lone", Make("Other").transform);
            lone.AddComponent<ReplayTrigger>();
            Make("LoneView", lone.transform).AddComponent<ReplayCam>();
        });
        // This first step lets the newly loaded components initialise before any trigger message
        // is sent.
        Engine.Step();
        lone.SendMessage("OnTriggerStay");
        Engine.Step();
        Assert.Null(camera.position);

        trigger.SendMessage("OnTriggerStay");
        Engine.Step();
        // The camera takes the viewpoint's transform as its position, then matches its world
        // position and rotation.
        Assert.Equal(viewpoint.transform, camera.position);
        Near(new Vector3(5, 3, -2), camera.transform.position);
        Near(0, Quaternion.Angle(viewpoint.transform.rotation, camera.transform.rotation));
    }
}
