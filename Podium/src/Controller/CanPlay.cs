/*
 * Predicate that reports whether the tracks in the given array can play.
 */
namespace Evdador.Podium.Controller
{
    delegate bool CanPlay(int[] tracks);
}
