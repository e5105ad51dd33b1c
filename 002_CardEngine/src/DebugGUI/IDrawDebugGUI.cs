namespace DebugGUI
{
    /// <summary>
    /// A component that draws its own panel in the debug window.
    /// </summary>
    public interface IDrawDebugGUI
    {
        string GetDebugGUIName();

        void DrawDebugGUI();
    }
}
