// Stand-in for DOTween (not the real library): the namespace only, so `using DG.Tweening;` compiles; the game calls nothing in it.
namespace DG.Tweening
{
	internal static class NamespaceMarker
	{
	}
}
