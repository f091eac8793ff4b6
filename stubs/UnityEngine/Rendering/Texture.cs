// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture, Sprite, TextureFormat and ImageConversion (Unity 2018/2019): no pixels; a loaded image sets the texture's size.
using System;

namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public class RenderTexture : Texture
    {
    }

    public class Sprite : Object
    {
    }

    public enum TextureFormat
    {
        ARGB32 = 5
    }

    public static class ImageConversion
    {
        // Reads the size from a PNG or JPEG header; other data is not an image and leaves the texture as it was.
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            if (data == null) return false;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                tex.width = BigEndian(data, 16, 4);
                tex.height = BigEndian(data, 20, 4);
                return true;
            }
            for (int i = 2; data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length; i += 2 + BigEndian(data, i + 2, 2))
            {
                byte marker = data[i + 1];
                if (data[i] != 0xFF) break;
                // A start-of-frame segment (C0 to CF, less the C4, C8 and CC tables) holds the size.
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    tex.height = BigEndian(data, i + 5, 2);
                    tex.width = BigEndian(data, i + 7, 2);
                    return true;
                }
            }
            return false;
        }

        static int BigEndian(byte[] data, int offset, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++) value = (value << 8) | data[offset + i];
            return value;
        }
    }
}
