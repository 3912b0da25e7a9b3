// EPSIZINGTYPE: which corner handle of a selection frame is being dragged.
namespace EP
{
	public enum EPSIZINGTYPE
	{
		UPLEFT,
		UPRIGHT,
		LOWRIGHT,
		LOWLEFT
	}
}
