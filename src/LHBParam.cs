/// <summary>
/// Exposes a static key string and a 16-byte iv array through a nested class.
/// </summary>
public class LHBParam
{
    public class YUYUYU
    {
        public static string key = "PLACEHOLDER_KEY!";
        public static byte[] iv = new byte[16];
    }
}
