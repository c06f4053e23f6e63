// Stand-in, not the real decoder: the source hides its own strings behind these integer keys,
// and none is decoded here. Each call returns the key itself as invariant text, so the program
// builds and runs with placeholder strings (never empty) wherever a hidden string stands.
using System.Globalization;

public static class StringDecoder {
    public static string dt(int key) {
        return key.ToString(CultureInfo.InvariantCulture);
    }
    public static string Decode(int key) {
        return dt(key);
    }
}
