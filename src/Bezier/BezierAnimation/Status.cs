/*
 * Four states; Idle is first, so an unset Status field reads as Idle.
 */
namespace Bezier.BezierAnimation
{
	public enum Status
	{
		Idle,
		Running,
		Paused,
		Stopped
	}
}
