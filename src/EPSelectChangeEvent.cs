// EPSelectChangeEvent: tells the designer that the selection in the property window changed.
namespace EP
{
	public delegate void EPSelectChangeEvent(object sender, SelectChangeEventArgs e);
}
