/*
 * Empty class with only a public parameterless constructor and no state.
 */
using UnityEngine;

public class GeneralSharingiOSBridge {

    public GeneralSharingiOSBridge() {}
}
