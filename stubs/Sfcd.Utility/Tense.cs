// Stand-in for Sfcd.Utility's Tense: the grammatical tense a time span is worded in.
namespace Sfcd.Utility
{
	public enum Tense
	{
		Past,
	}
}
