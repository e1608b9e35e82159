// Stand-in for the JPGEncoder Unity script (not on these machines): encodes a texture's pixels as a
// baseline JPEG (YCbCr 4:4:4, standard tables scaled to the quality) through the JpegLibrary package.
using System;
using System.Buffers;
using System.Runtime.CompilerServices;
using JpegLibrary;

public class JPGEncoder
{
    readonly int m_width;
    readonly int m_height;
    readonly int m_quality;
    // Rows top to bottom, 3 bytes (R, G, B) a pixel.
    byte[] m_rgb;
    byte[] m_bytes;

    /// <summary>
    /// Reads the texture's pixels and encodes them now, on the calling thread. quality: 1 to 100.
    /// blocking: the only caller passes true, so there is no background encoding.
    /// </summary>
    public JPGEncoder(UnityEngine.Texture2D texture, float quality, bool blocking)
    {
        m_width = texture.width;
        m_height = texture.height;
        m_quality = Math.Max(1, Math.Min(100, (int)Math.Round(quality)));

        // The engine's rows run bottom to top; a JPEG's run top to bottom.
        UnityEngine.Color32[] pixels = texture.GetPixels32();
        m_rgb = new byte[m_width * m_height * 3];
        for (int y = 0; y < m_height; ++y)
        {
            int src = (m_height - 1 - y) * m_width;
            int dst = y * m_width * 3;
            for (int x = 0; x < m_width; ++x)
            {
                UnityEngine.Color32 c = pixels[src + x];
                m_rgb[dst++] = c.r;
                m_rgb[dst++] = c.g;
                m_rgb[dst++] = c.b;
            }
        }

        Encode();
    }

    public byte[] GetBytes()
    {
        return m_bytes;
    }

    void Encode()
    {
        JpegEncoder encoder = new JpegEncoder();
        encoder.SetQuantizationTable(JpegStandardQuantizationTable.ScaleByQuality(JpegStandardQuantizationTable.GetLuminanceTable(JpegElementPrecision.Precision8Bit, 0), m_quality));
        encoder.SetQuantizationTable(JpegStandardQuantizationTable.ScaleByQuality(JpegStandardQuantizationTable.GetChrominanceTable(JpegElementPrecision.Precision8Bit, 1), m_quality));
        encoder.SetHuffmanTable(true, 0, JpegStandardHuffmanEncodingTable.GetLuminanceDCTable());
        encoder.SetHuffmanTable(false, 0, JpegStandardHuffmanEncodingTable.GetLuminanceACTable());
        encoder.SetHuffmanTable(true, 1, JpegStandardHuffmanEncodingTable.GetChrominanceDCTable());
        encoder.SetHuffmanTable(false, 1, JpegStandardHuffmanEncodingTable.GetChrominanceACTable());
        encoder.AddComponent(1, 0, 0, 0, 1, 1); // Y
        encoder.AddComponent(2, 1, 1, 1, 1, 1); // Cb
        encoder.AddComponent(3, 1, 1, 1, 1, 1); // Cr
        encoder.SetInputReader(new YCbCrReader(m_width, m_height, m_rgb));
        ArrayBufferWriter<byte> output = new ArrayBufferWriter<byte>();
        encoder.SetOutput(output);
        encoder.Encode();
        m_bytes = output.WrittenSpan.ToArray();
        m_rgb = null;
    }

    /// <summary>Hands the encoder 8x8 blocks of Y, Cb or Cr samples (JFIF conversion), repeating the
    /// last row and column past the image's edge.</summary>
    sealed class YCbCrReader : JpegBlockInputReader
    {
        readonly int m_width;
        readonly int m_height;
        readonly byte[] m_rgb;

        public YCbCrReader(int width, int height, byte[] rgb)
        {
            m_width = width;
            m_height = height;
            m_rgb = rgb;
        }

        public override int Width { get { return m_width; } }
        public override int Height { get { return m_height; } }

        public override void ReadBlock(ref short blockRef, int componentIndex, int x, int y)
        {
            for (int row = 0; row < 8; ++row)
            {
                int py = Math.Min(y + row, m_height - 1);
                for (int col = 0; col < 8; ++col)
                {
                    int px = Math.Min(x + col, m_width - 1);
                    int i = (py * m_width + px) * 3;
                    float r = m_rgb[i], g = m_rgb[i + 1], b = m_rgb[i + 2];
                    float v;
                    switch (componentIndex)
                    {
                        case 0: v = 0.299f * r + 0.587f * g + 0.114f * b; break;
                        case 1: v = 128f - 0.168736f * r - 0.331264f * g + 0.5f * b; break;
                        default: v = 128f + 0.5f * r - 0.418688f * g - 0.081312f * b; break;
                    }
                    Unsafe.Add(ref blockRef, row * 8 + col) = (short)Math.Max(0, Math.Min(255, (int)(v + 0.5f)));
                }
            }
        }
    }
}
