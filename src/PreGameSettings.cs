/*
 * Caps the frame rate at the inspector value, 30 by default, on wake.
 */
using System.Xml.Serialization;

using UnityEngine;

public class PreGameSettings : MonoBehaviour
{
    public int targetFrameRate = 30;

    void Awake()
    {
        Application.targetFrameRate = targetFrameRate;
    }
}
