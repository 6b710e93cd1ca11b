/*
 * Holds one match row as read-only character memory, which the list adapter turns into strings
 * with ToString before binding.
 */
namespace Wordpress.Fragments;
public class LiveScoreModel
{
    public ReadOnlyMemory<char> leagueName { get; set; }
    public ReadOnlyMemory<char> teamOne { get; set; }
    public ReadOnlyMemory<char> teamTwo { get; set; }
    public ReadOnlyMemory<char> matchTime { get; set; }
    public ReadOnlyMemory<char> matchStadium { get; set; }
    public ReadOnlyMemory<char> outCome { get; set; }
    public ReadOnlyMemory<char> teamOnePic { get; set; }
    public ReadOnlyMemory<char> teamTwoPic { get; set; }
    /// <summary>
    /// Only passed on to the details dialog; the row itself never displays it.
    /// </summary>
    public ReadOnlyMemory<char> detailsLink { get; set; }
}
