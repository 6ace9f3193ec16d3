// Stand-in for Unity's value types (Vector2, Vector3, Quaternion), Camera, AudioSource and
// Texture2D: only the members the game's scripts call. There is no renderer and no audio device:
// a camera's picture is a blank texture, and a sound plays silently.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float a_x, float a_y)
        {
            x = a_x;
            y = a_y;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float a_x, float a_y, float a_z)
        {
            x = a_x;
            y = a_y;
            z = a_z;
        }

        public static Vector3 zero
        {
            get { return new Vector3(0f, 0f, 0f); }
        }

        public static Vector3 one
        {
            get { return new Vector3(1f, 1f, 1f); }
        }

        public static Vector3 operator +(Vector3 a_left, Vector3 a_right)
        {
            return new Vector3(a_left.x + a_right.x, a_left.y + a_right.y, a_left.z + a_right.z);
        }

        public static Vector3 operator -(Vector3 a_left, Vector3 a_right)
        {
            return new Vector3(a_left.x - a_right.x, a_left.y - a_right.y, a_left.z - a_right.z);
        }

        public override string ToString()
        {
            return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ", " + z.ToString("F1") + ")";
        }
    }

    public struct Quaternion
    {
        public float w;

        public static Quaternion identity
        {
            get { return new Quaternion { w = 1f }; }
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Fixed at 1024 in this stub, unlike Unity, where it is the camera's real width in pixels;
        /// pixelHeight below is likewise fixed at 768.
        /// </summary>
        public int pixelWidth
        {
            get { return 1024; }
        }

        public int pixelHeight
        {
            get { return 768; }
        }
    }

    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which starts playing the source's clip.
        /// </summary>
        public void Play()
        {
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int a_width, int a_height)
        {
            width = a_width;
            height = a_height;
        }

        // Takes the size of a PNG image; the stand-in keeps no pixels.
        public bool LoadImage(byte[] a_data)
        {
            // No signature check and no decoding happen here, unlike Unity, which decodes the
            // image data and returns false for data it cannot read.
            if (a_data.Length < 24)
            {
                return false;
            }
            width = BinaryPrimitives.ReadInt32BigEndian(a_data.AsSpan(16));
            height = BinaryPrimitives.ReadInt32BigEndian(a_data.AsSpan(20));
            return true;
        }

        // A blank (black) RGB image of the texture's size.
        public byte[] EncodeToPNG()
        {
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] header = new byte[13];
            BinaryPrimitives.WriteInt32BigEndian(header, width);
            BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8;
            header[9] = 2;
            WriteChunk(png, "IHDR", header);
            MemoryStream pixels = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                zlib.Write(new byte[(width * 3 + 1) * height]);
            }
            WriteChunk(png, "IDAT", pixels.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void WriteChunk(Stream a_stream, string a_type, byte[] a_data)
        {
            byte[] chunk = new byte[a_data.Length + 4];
            Encoding.ASCII.GetBytes(a_type).CopyTo(chunk, 0);
            a_data.CopyTo(chunk, 4);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in chunk)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            byte[] number = new byte[4];
            BinaryPrimitives.WriteInt32BigEndian(number, a_data.Length);
            a_stream.Write(number);
            a_stream.Write(chunk);
            BinaryPrimitives.WriteUInt32BigEndian(number, ~crc);
            a_stream.Write(number);
        }
    }
}
