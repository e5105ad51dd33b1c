// Stand-in for Animancer (animation playing add-on): only the members this project calls. A transition names a clip to play.
namespace Animancer
{
	public interface ITransition
	{
	}

	[System.Serializable]
	public class ClipTransition : ITransition
	{
		public string clip = "";

		public override string ToString() => clip;
	}

	/// <summary>Animancer's UnityEvent: UnityEngine's, invoked by Animancer's events.</summary>
	public class UnityEvent : UnityEngine.Events.UnityEvent
	{
	}
}
