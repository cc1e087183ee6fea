/*
 * Two float widths; Double is first, so it is the default value.
 */
namespace DalroNix
{
	public enum FloatSize
	{
		Double,
		Single
	}
}
