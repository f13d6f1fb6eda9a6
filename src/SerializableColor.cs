/*
 * Stores a colour as four RGBA floats between 0 and 1 for serialization, converting to and from
 * System.Drawing.Color, including implicitly.
 */
using System;
using System.Drawing;

[Serializable]
public class SerializableColor
{
    public float[] colorStore = new float[]{ 1.0f, 1.0f, 1.0f, 1.0f };

    public Color Color
    {
        get{
            // FromArgb takes alpha first, so index 3 leads; the int cast truncates, e.g. 0.5 gives
            // 127.
            return Color.FromArgb(
                (int)(255 * colorStore[3]),
                (int)(255 * colorStore[0]),
                (int)(255 * colorStore[1]),
                (int)(255 * colorStore[2])
            );
        }
        set{
            colorStore = new float[]{
                value.R/255f,
                value.G/255f,
                value.B/255f,
                value.A/255f,
            };
        }
    }

    public static implicit operator Color(SerializableColor instance){
        return instance.Color;
    }
    public static implicit operator SerializableColor(Color color){
        return new SerializableColor{ Color = color };
    }
}
