// MoveSizeFinish: the event a selection frame, the rubber band or the cycle selector raises
// when a move or resize ends; the final bounds travel in EventArgsSizing.
namespace EP
{
	public delegate void MoveSizeFinish(object sender, EventArgsSizing e);
}
