// temporary placeholders until the helpers' files land
namespace DG.Tweening { public static class DOTween { internal static void Tick(float dt) { } internal static void KillAllTweens() { } } }
