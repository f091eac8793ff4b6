// Stand-in for UnityEngine.Animator and HumanBodyBones (Unity 2018/2019): no animation; it holds the parameters the game sets, keyed by their hash.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();

        public void SetFloat(string name, float value) { parameters[StringToHash(name)] = value; }
        public void SetBool(string name, bool value) { parameters[StringToHash(name)] = value; }
        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
        public void SetTrigger(int id) { parameters[id] = true; }
        // No humanoid avatar is loaded, so no bone is found, as for a generic rig.
        public Transform GetBoneTransform(HumanBodyBones humanBoneId) { return null; }

        // Unity's parameter hash: the CRC-32 of the name.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }
    }

    public enum HumanBodyBones { Head = 10 }
}
