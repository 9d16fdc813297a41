// temporary placeholders until the helpers' files land
namespace UnityEngine { public static class Screen { public static int width = 800, height = 800; } public static class PlayerPrefs { internal static void Reload() { } } }
