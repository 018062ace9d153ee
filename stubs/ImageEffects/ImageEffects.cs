// Stand-ins for the camera image effects Kino.Bloom and Vignetting, which a renderer draws: plain
// components whose enabled flag is all the game uses.
using UnityEngine;

namespace Kino
{
    public class Bloom : MonoBehaviour { }
}

public class Vignetting : MonoBehaviour { }
