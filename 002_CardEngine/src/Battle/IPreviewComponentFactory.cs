using UnityEngine;

namespace Battle
{
    /// <summary>
    /// A component that the preview battle copies: it adds its preview copy to the preview's object.
    /// </summary>
    public interface IPreviewComponentFactory
    {
        IPreviewComponent CreatePreviewComponent(GameObject battlePreviewGao);
    }
}
