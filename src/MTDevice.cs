/*
 * Builds a serializable device record from an M360Device. The serial and type strings are stored
 * with each character shifted, and a SHA-1 digest is computed over both strings joined with fixed
 * text.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Assembly_CSharp;

[Serializable]
public class MTDevice {
    public char[] mono;
    public char[] sortingLayer;
    public byte[] sqlite;

    public MTDevice(M360Device device) {
        using (SHA1Managed shA1Managed = new SHA1Managed()) {
            string s1 = "";
            string s2 = "";
            // Each code is mapped to (code + 128) % 255; for example '0' (48) becomes 176. The
            // serial goes to sortingLayer and the type to mono.
            foreach (char ch in device.serial.ToCharArray()) {
                s1 += Convert.ToChar((ch + 128) % 255).ToString();
            }
            foreach (char ch in device.type.ToCharArray()) {
                s2 += Convert.ToChar((ch + 128) % 255).ToString();
            }
            this.sortingLayer = s1.ToCharArray();
            this.mono = s2.ToCharArray();
            // The input order is fixed text, type, fixed text, serial, fixed text, encoded as
            // UTF-8.
            this.sqlite = shA1Managed.ComputeHash(Encoding.UTF8.GetBytes("UDFJ" + device.type + "3954" + device.serial + "6284"));
        }
    }
}
