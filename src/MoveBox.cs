// MoveBox: raised by a moving selection frame (FRMbox) so the frames of the other selected
// performers follow by the same offset.
namespace EP
{
	public delegate void MoveBox(object sender, EventArgsMoving e);
}
