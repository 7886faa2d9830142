// Stand-in for DOTween (DG.Tweening): written for this project, not the vendor's code. The game
// imports the namespace and calls nothing in it. A namespace with no type does not exist in a
// referenced assembly, so it holds one internal marker type and nothing else.
namespace DG.Tweening
{
    internal static class Marker { }
}
