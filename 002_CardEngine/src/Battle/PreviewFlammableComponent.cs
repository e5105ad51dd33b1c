using EVROLIN;

namespace Battle
{
    /// <summary>
    /// The preview copy of a flammable object: it burns at once, without effects, and only if the
    /// original has not burned yet.
    /// </summary>
    public class PreviewFlammableComponent : FlammableComponentBase, IPreviewComponent
    {
        public override float FirePropagationTime => 0.0f;

        public void Initialize(FlammableComponent original)
        {
            state = original.IsIdle ? State.Idle : State.Burned;
        }
    }
}
