/*
 * Converts byte arrays to and from comma-separated signed decimal text, reading bytes 128–255 as
 * -128 to -1.
 */
using System;
using System.Linq;

internal static class SMUtils
{
    private static byte IntToByte(int i)
    {
        // Wraps negatives into byte range, so -56 becomes 200.
        if (i < 0)
        {
            i = i + 256;
        }

        return (byte)i;
    }

    public static string ByteToIntStr(byte data)
    {
        int intData = data;
        // Reads the byte as signed: 200 becomes -56.
        if (intData > 127)
        {
            intData = intData - 256;
        }
        return intData.ToString();
    }

    public static byte[] IntStringToByte(string str)
    {
        string[] splits = str.Split(',');
        // Any empty or non-numeric piece, such as from a trailing comma, makes int.Parse throw.
        int[] intArray = (from s in splits select int.Parse(s)).ToArray();
        byte[] result = Array.ConvertAll<int, byte>(intArray, new Converter<int, byte>(IntToByte));
        return result;
    }

    public static string ByteToIntString(byte[] bytes)
    {
        string[] result = Array.ConvertAll<byte, string>(bytes, new Converter<byte, string>(ByteToIntStr));

        return string.Join(",", result);
    }
}
