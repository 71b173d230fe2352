// Stand-in for the game engine's (Unity's) textures, fonts and immediate GUI. Images are decoded
// with StbImageSharp and encoded with StbImageWriteSharp. The renderer is not rebuilt: the screen
// is a blank (black) image of Screen.width x Screen.height, GUI.Label keeps what the last frame
// drew, and fonts use a fixed-width metric (every character advances by the font size).
using System.Collections.Generic;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat
    {
        RGB24 = 3
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        byte[] pixels;

        public Texture2D(int width, int height)
        {
            Resize(width, height);
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Resize(width, height);
        }

        void Resize(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 4];
        }

        /// <summary>Decodes a PNG or JPG and takes its size; false when the data is no image.</summary>
        public bool LoadImage(byte[] data)
        {
            try
            {
                ImageResult image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                width = image.Width;
                height = image.Height;
                pixels = image.Data;
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        public byte[] EncodeToPNG()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new ImageWriter().WritePng(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }

        public byte[] EncodeToJPG()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new ImageWriter().WriteJpg(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, 75);
                return stream.ToArray();
            }
        }

        /// <summary>Copies the source area of the (blank) screen into the texture at destX, destY.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    bool onScreen = source.x + x >= 0 && source.x + x < Screen.width && source.y + y >= 0 && source.y + y < Screen.height;
                    if (onScreen && destX + x < width && destY + y < height)
                    {
                        int i = ((destY + y) * width + destX + x) * 4;
                        pixels[i] = 0;
                        pixels[i + 1] = 0;
                        pixels[i + 2] = 0;
                        pixels[i + 3] = 255;
                    }
                }
            }
        }

        public void Apply()
        {
        }
    }

    public enum FontStyle
    {
        Normal
    }

    public struct CharacterInfo
    {
        public int advance;
    }

    public class Font : Object
    {
        public void RequestCharactersInTexture(string characters, int size, FontStyle style)
        {
        }

        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
        {
            info = new CharacterInfo { advance = size };
            return true;
        }
    }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
    }

    public static class GUI
    {
        /// <summary>The labels drawn by the last frame's OnGUI calls.</summary>
        public static List<string> Drawn = new List<string>();

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Drawn.Add(text);
        }
    }
}
