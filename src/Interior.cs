/*
 * MonoBehaviour with no fields or logic, only an explicit parameterless constructor.
 */
using UnityEngine;

public class Interior:MonoBehaviour { public Interior() {} }
