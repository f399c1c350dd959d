// Stand-in for the Unity engine: textures that keep their size and pixels; PNG and JPEG read and PNG written for real.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private Color32[] m_pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            m_pixels = new Color32[width * height];
        }

        public TextureFormat format { get; private set; }

        public Color GetPixel(int x, int y)
        {
            return m_pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                m_pixels[y * width + x] = color;
            }
        }

        public Color[] GetPixels()
        {
            return Array.ConvertAll(m_pixels, p => (Color)p);
        }

        public void SetPixels(Color[] colors)
        {
            m_pixels = Array.ConvertAll(colors, c => (Color32)c);
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])m_pixels.Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            m_pixels = (Color32[])colors.Clone();
        }

        /// <summary>
        /// Does nothing here, unlike Unity, which uploads the changed pixels to the GPU; in this
        /// stub, pixels are read straight from the array.
        /// </summary>
        public void Apply()
        {
        }

        /// <summary>Copies a block of RenderTexture.active (or of the screen) into this texture. Nothing is drawn, so the block holds what its source was cleared to.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            Color32 contents = RenderTexture.active != null ? (Color32)RenderTexture.active.m_contents : new Color32(0, 0, 0, 255);
            for (int y = 0; y < (int)source.height; y++)
            {
                for (int x = 0; x < (int)source.width; x++)
                {
                    if (destX + x < width && destY + y < height)
                    {
                        m_pixels[(destY + y) * width + destX + x] = contents;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing here, unlike Unity, which switches the texture to a compressed format;
        /// format stays as it was created.
        /// </summary>
        public void Compress(bool highQuality)
        {
        }

        public void Resize(int newWidth, int newHeight)
        {
            width = newWidth;
            height = newHeight;
            m_pixels = new Color32[newWidth * newHeight];
        }

        /// <summary>Decodes PNG or JPEG data into this texture, resizing it; false if the data is no image.</summary>
        public bool LoadImage(byte[] data)
        {
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            width = image.Width;
            height = image.Height;
            m_pixels = new Color32[width * height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int src = ((height - 1 - y) * width + x) * 4;
                    m_pixels[y * width + x] = new Color32(image.Data[src], image.Data[src + 1], image.Data[src + 2], image.Data[src + 3]);
                }
            }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            byte[] data = new byte[width * height * 4];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color32 p = m_pixels[y * width + x];
                    int dst = ((height - 1 - y) * width + x) * 4;
                    data[dst] = p.r;
                    data[dst + 1] = p.g;
                    data[dst + 2] = p.b;
                    data[dst + 3] = p.a;
                }
            }
            using (MemoryStream stream = new MemoryStream())
            {
                new ImageWriter().WritePng(data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }
    }
}
