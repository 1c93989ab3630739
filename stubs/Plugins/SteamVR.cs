// Stand-in for the SteamVR / OpenVR plug-in (Valve.VR): no tracked device is connected unless a test connects one.
using System.Text;
using UnityEngine;

namespace Valve.VR
{
    public enum ETrackedDeviceClass { Invalid, HMD, Controller, GenericTracker }
    public enum ETrackedDeviceProperty { Prop_ModelNumber_String = 1001, Prop_SerialNumber_String = 1002 }
    public enum ETrackedPropertyError { TrackedProp_Success, TrackedProp_UnknownProperty = 4 }

    public class CVRSystem
    {
        // Set by tests: each device's class.
        public ETrackedDeviceClass[] deviceClass = new ETrackedDeviceClass[OpenVR.k_unMaxTrackedDeviceCount];

        public ETrackedDeviceClass GetTrackedDeviceClass(uint unDeviceIndex) =>
            unDeviceIndex < deviceClass.Length ? deviceClass[unDeviceIndex] : ETrackedDeviceClass.Invalid;

        // No device here has string properties.
        public uint GetStringTrackedDeviceProperty(uint unDeviceIndex, ETrackedDeviceProperty prop, StringBuilder pchValue, uint unBufferSize, ref ETrackedPropertyError pError)
        {
            pchValue?.Clear();
            pError = ETrackedPropertyError.TrackedProp_UnknownProperty;
            return 0;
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
        /// <summary>
        /// instance always exists here, while in the real plug-in it is null when SteamVR cannot
        /// start.
        /// </summary>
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
