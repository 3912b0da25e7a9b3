// ToolSelectChangeEvent: tells the page designer which performer type is selected in the toolbox
// (null when the toolbox closes).
namespace EP
{
	public delegate void ToolSelectChangeEvent(object sender, ToolSelectChangeEventArgs e);
}
