// Stand-in for the SteamVR / OpenVR plug-in (Valve.VR): no tracked device is connected unless a test connects one.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Valve.VR
{
    public enum ETrackedDeviceClass { Invalid, HMD, Controller, GenericTracker, TrackingReference, DisplayRedirect }
    public enum ETrackedDeviceProperty { Prop_ModelNumber_String = 1001, Prop_SerialNumber_String = 1002 }
    public enum ETrackedPropertyError { TrackedProp_Success, TrackedProp_WrongDataType, TrackedProp_WrongDeviceClass, TrackedProp_BufferTooSmall, TrackedProp_UnknownProperty, TrackedProp_InvalidDevice }

    public class CVRSystem
    {
        // Set by tests: each device's class, and its string properties.
        public ETrackedDeviceClass[] deviceClass = new ETrackedDeviceClass[OpenVR.k_unMaxTrackedDeviceCount];
        public Dictionary<(uint, ETrackedDeviceProperty), string> properties = new Dictionary<(uint, ETrackedDeviceProperty), string>();

        public ETrackedDeviceClass GetTrackedDeviceClass(uint unDeviceIndex) =>
            unDeviceIndex < deviceClass.Length ? deviceClass[unDeviceIndex] : ETrackedDeviceClass.Invalid;

        public uint GetStringTrackedDeviceProperty(uint unDeviceIndex, ETrackedDeviceProperty prop, StringBuilder pchValue, uint unBufferSize, ref ETrackedPropertyError pError)
        {
            pchValue?.Clear();
            if (GetTrackedDeviceClass(unDeviceIndex) == ETrackedDeviceClass.Invalid) { pError = ETrackedPropertyError.TrackedProp_InvalidDevice; return 0; }
            if (!properties.TryGetValue((unDeviceIndex, prop), out var value)) { pError = ETrackedPropertyError.TrackedProp_UnknownProperty; return 0; }
            if (value.Length + 1 > unBufferSize) { pError = ETrackedPropertyError.TrackedProp_BufferTooSmall; return (uint)value.Length + 1; }
            pchValue?.Append(value);
            pError = ETrackedPropertyError.TrackedProp_Success;
            return (uint)value.Length + 1;
        }
    }

    public static class OpenVR
    {
        public const uint k_unMaxTrackedDeviceCount = 64;
        public static CVRSystem System = new CVRSystem();
    }

    public class SteamVR
    {
        public static bool[] connected = new bool[OpenVR.k_unMaxTrackedDeviceCount];
        public static SteamVR instance = new SteamVR();
        public CVRSystem hmd = OpenVR.System;
    }

    public class SteamVR_TrackedObject : Behaviour
    {
        public int index = -1;
    }
}

namespace Valve.VR.InteractionSystem
{
    public class Interactable : UnityEngine.MonoBehaviour { }
}
