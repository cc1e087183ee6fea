/*
 * Six value kinds; Object is the zero value and so the default.
 */
namespace DalroNix
{
	public enum JObjectKind
	{
		Object,
		Array,
		String,
		Number,
		Boolean,
		Null
	}
}
