// Stand-in for the Unity engine (UnityEngine.SystemInfo): the device. Its id is the environment variable GAME_DEVICE_ID if
// set, else a stable id made from the machine name.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public sealed class SystemInfo
    {
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = Environment.GetEnvironmentVariable("GAME_DEVICE_ID");
                if (!string.IsNullOrEmpty(id))
                {
                    return id;
                }
                byte[] hash;
                using (SHA1 sha = SHA1.Create())
                {
                    hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName));
                }
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        public static string deviceModel
        {
            get { return "Stand-in device"; }
        }

        // Megabytes of memory.
        public static int systemMemorySize
        {
            get { return 2048; }
        }
    }
}
