// SizeBox: raised by the sizing handle of a selection frame so the other selected frames
// resize by the same amount.
namespace EP
{
	public delegate void SizeBox(object sender, EventArgsReSizing e);
}
