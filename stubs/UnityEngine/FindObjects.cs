// Stand-in for UnityEngine.Object.FindObjectOfType: searches the live objects of the frame loop.
namespace UnityEngine
{
	public partial class Object
	{
		/// <summary>The first live component of that type on an active object, or null.</summary>
		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (Component component in FrameLoop.live)
			{
				if (component is T found && !component.isDestroyed && component.gameObject.activeInHierarchy) return found;
			}
			return null;
		}
	}
}
