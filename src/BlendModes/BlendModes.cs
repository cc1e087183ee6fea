using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

namespace BlendModes
{
	#region Enums
	
	/// <summary>
	/// Type of the object to be used as a source shader.
	/// </summary>
	public enum ObjectType
	{
		/// <summary>
		/// Default shader source kinds; Unknown marks an unrecognised object.
		/// </summary>
		Unknown,
		UIDefault,
		UIDefaultFont,
		SpriteDefault,
		MeshDefault,
		ParticleDefault,
	}
	
	/// <summary>
	/// Grab/Framebuffer/UnifiedGrab render mode.
	/// </summary>
	public enum RenderMode
	{
		/// <summary>
		/// How blending reads what is behind: grab pass, shared grab, or framebuffer.
		/// </summary>
		Grab,
		UnifiedGrab,
		Framebuffer
	}
	
	#endregion
}
