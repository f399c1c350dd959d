// Stand-in for the Unity engine: what the device says about itself: the console Player on this machine.
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel
        {
            get { return "Console Player"; }
        }

        public static string operatingSystem
        {
            get { return RuntimeInformation.OSDescription; }
        }

        /// <summary>32 hex digits, the same on every run for this machine and user data folder.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + PlayerPrefs.DataDirectory));
                return Convert.ToHexString(hash, 0, 16).ToLowerInvariant();
            }
        }
    }
}
