// The scenes as the editor holds them, built by the host (see Program.cs).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class Scenes
{
    public static void Build(int level)
    {
        Race();
    }

    static GameObject Make(string name, Transform parent)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }
    static GameObject Make(string name, Transform parent, Vector3 localPosition)
    {
        GameObject go = Make(name, parent);
        go.transform.localPosition = localPosition;
        return go;
    }

    // A race track with its minimap, the car and its ghost, and the main camera.
    static void Race()
    {
        GameObject camera = Make("MainCamera", null, new Vector3(0, 3, -6));
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<TiltHorizon>();

        GameObject track = Make("Track", null);
        GameObject topLeft = Make("TrackLocatorTopLeft", track.transform, new Vector3(-200, 0, 200));
        GameObject bottomRight = Make("TrackLocatorBottomRight", track.transform, new Vector3(200, 0, -200));
        GameObject car = Make("Car", null);
        GameObject ghost = Make("Ghost", null, new Vector3(0, 0, -10));

        GameObject ui = Make("UI Root", null);
        GameObject panel = Make("MiniMapPanel", ui.transform, new Vector3(500, 250, 0));
        GameObject map = Make("MiniMap", panel.transform);
        UITexture texture = Make("MiniMapTexture", map.transform).AddComponent<UITexture>();
        texture.width = 400;
        texture.height = 400;
        GameObject ghostMarker = Make("GhostMarker", map.transform);
        GameObject carMarker = Make("CarMarker", panel.transform);

        MaskMapManager minimap = Make("MaskMapManager", null).AddComponent<MaskMapManager>();
        minimap.miniMap = map.transform;
        minimap.carTransform = car.transform;
        minimap.carPositionMarker = carMarker.transform;
        minimap.ghostTransform = ghost.transform;
        minimap.ghostPositionMarker = ghostMarker.transform;
        minimap.trackLocatorTopLeft = topLeft.transform;
        minimap.trackLocatorBottomRight = bottomRight.transform;
    }

    public static void AfterFrame() { }

    // With no input: the car drives a curve and the ghost a straight line, a line a frame.
    public static List<string> Demo()
    {
        List<string> lines = new List<string>();
        lines.Add("move Car 0 0 2");
        lines.Add("turn Car 3");
        lines.Add("move Ghost 0 0 1.5");
        for (int i = 0; i < 20; i++)
        {
            lines.Add("run 1");
            lines.Add("show Car MiniMap miniMapRoot GhostMarker");
        }
        return lines;
    }
}
